/*
 * Reads one command per line from standard input and turns it into a call on the scene that Scene
 * builds: opening a game, a pointer tap, a trigger contact sent with SendMessage, a button method
 * called by reflection, or extra frames. Main applies the argument flags before any script wakes,
 * then plays one frame so Start runs. After that it plays one more 1/60 s frame after every
 * non-empty line, whether the command worked, was rejected or threw. Run returns false for an
 * unknown command or a bad argument, and Main then prints the hint. Look prints the state read
 * back from the scene's lists and objects.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The example host: it loads the scene, turns commands read from standard input into taps,
/// trigger contacts and frame time, and prints what the screen would show. Arguments set the
/// controller's inspector flags: debug, clear (clearPrefsOnStart), novideo (no rewarded video).
/// </summary>
public static class Program
{
    /// <summary>
    /// The fixed time step of every frame, also used by "wait" to turn seconds into a count of
    /// frames.
    /// </summary>
    const float frame = 1 / 60f;
    const string hint = "commands: open N | tap Power|Acc | jump | rope Add|Man | splash N | gift Free|Video | lock | press NAME | wait S | look";
    /// <summary>
    /// The only names "press" accepts; each must match a public method of RewardedVideoController
    /// by name exactly, since it is looked up by reflection and called with no arguments.
    /// </summary>
    static readonly string[] buttons = { "ShowSimpleLockDialog", "SimpleLockDialogYes", "CloseSimpleLockDialog", "ShowShopLockDialog",
        "ShopLockDialogYes", "CloseShopLockDialog", "RewardDialogYes", "CloseRewardDialog", "FreeReward", "VideoReward" };

    public static void Main(string[] args)
    {
        // The callback runs after Build but before the objects wake, so Awake and OnEnable already
        // see these flags.
        Scene scene = new Scene(s =>
        {
            s.adMob.useRewardBasedVideo = !args.Contains("novideo");
            s.shop.debug = args.Contains("debug");
            s.shop.clearPrefsOnStart = args.Contains("clear");
        });
        // This first frame sends Start to every enabled script on an active object before any
        // command is read.
        Engine.Frame(frame);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces collapse, so "tap   Power" works; only the first two words are used
            // and any further words are ignored.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            try
            {
                // A missing argument becomes the empty string; only jump and look, which ignore
                // the argument, accept it.
                if (!Run(scene, words[0], words.Length > 1 ? words[1] : ""))
                    Console.WriteLine(hint);
            }
            catch (Exception e)
            {
                // A method called by reflection in "press" throws a wrapped exception, so the
                // inner message is printed. Exceptions inside messages sent through Engine.Send
                // are logged there instead and never reach this handler.
                Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
            }
            // Even a rejected or failed command advances Update and coroutines by one step.
            Engine.Frame(frame);
        }
    }

    static bool Run(Scene scene, string command, string argument)
    {
        int n;
        float seconds;
        // Parsed once here for open and splash; the other commands ignore n.
        bool number = int.TryParse(argument, out n);
        switch (command)
        {
            case "open":
                // With the scene's three items, only 0, 1 and 2 pass.
                if (!number || n < 0 || n >= scene.epicGame.gameItem.Length)
                    return false;
                scene.epicGame.Open(n);
                return true;
            case "tap":
                if (argument != "Power" && argument != "Acc")
                    return false;
                (argument == "Power" ? scene.powerTap : scene.accTap).OnPointerDown(new PointerEventData());
                return true;
            case "jump":
                scene.jumper.Jump();
                return true;
            case "rope":
                if (argument != "Add" && argument != "Man")
                    return false;
                // The contact is dropped while the rope game is off, yet the command still counts
                // as valid and prints no hint.
                if (scene.rope.gameObject.activeSelf)
                    scene.rope.gameObject.SendMessage("OnTriggerEnter", argument == "Add" ? scene.add : scene.man);
                return true;
            case "splash":
                if (!number || n < 0 || n >= scene.puddles.Length)
                    return false;
                // Both the car and the chosen puddle must be on; a puddle that has been turned off
                // shows as "gone" in Look.
                if (scene.unit.gameObject.activeSelf && scene.puddles[n].gameObject.activeSelf)
                    scene.unit.gameObject.SendMessage("OnTriggerEnter", scene.puddles[n].GetComponent<Collider>());
                return true;
            case "gift":
                if (argument != "Free" && argument != "Video")
                    return false;
                (argument == "Free" ? scene.freeGift : scene.videoGift).gameObject.SendMessage("OnClick");
                return true;
            case "lock":
                // The Object-to-bool conversion makes a missing active item give a null item here.
                LockItem item = scene.epicGame.activeGameItem ? scene.epicGame.activeGameItem.GetComponent<LockItem>() : null;
                bool simple = item && item.typeLock == TypeOfLock.Simple;
                // A Simple lock checks the simple panel and any other type checks the shop panel,
                // so the dialog only opens while its panel is visible.
                if (!item || !(simple ? scene.shop.simpleLockUI : scene.shop.shopLockUI).activeSelf)
                {
                    Console.WriteLine("no lock panel is shown");
                    return true;
                }
                // The item is selected before its dialog is shown, in the same order the tests'
                // OpenLock helper uses.
                scene.shop.SetLockItem(item);
                if (simple)
                    scene.shop.ShowSimpleLockDialog();
                else
                    scene.shop.ShowShopLockDialog();
                return true;
            case "press":
                if (!buttons.Contains(argument))
                    return false;
                typeof(RewardedVideoController).GetMethod(argument).Invoke(scene.shop, null);
                return true;
            case "wait":
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                    return false;
                // The count is rounded: "wait 0.5" gives 0.5 / (1/60) = 30 frames, and "wait 0.01"
                // gives 0.6, which rounds to 1. Main still adds its own frame afterwards.
                for (int i = 0; i < Math.Round(seconds / frame); i++)
                    Engine.Frame(frame);
                return true;
            case "look":
                Look(scene);
                return true;
        }
        return false;
    }

    static void Look(Scene scene)
    {
        // Scene fills labels and toggled as it makes the objects, so new objects show up here only
        // if they are made through its helpers.
        Console.WriteLine("labels: " + string.Join(", ", scene.labels.Select(l => l.name + " \"" + l.text + "\"")));
        Console.WriteLine("on: " + string.Join(", ", scene.toggled.Where(o => o.activeSelf).Select(o => o.name)));
        Console.WriteLine("bars: Power " + F(scene.lamber.powerBar.value) + ", Acc " + F(scene.lamber.accBar.value) + "; axe height " + F(scene.axeAnim.Axe.transform.localPosition.y));
        // The second material's alpha starts at 0 in Scene's parts, so it tracks how dirty each
        // part is.
        Console.WriteLine("dirt: " + string.Join(", ", scene.unit.meshes.Select(p => p.name + " " + F(p.materials[1].color.a))));
        Console.WriteLine("puddles: " + string.Join(", ", scene.puddles.Select(p => p.name + (p.gameObject.activeSelf ? " height " + F(p.transform.position.y) : " gone"))));
        Quaternion q = scene.rope.jumpRope.transform.rotation;
        // For a turn about x alone, the quaternion is (sin θ/2, 0, 0, cos θ/2), so 2·atan2(x, w)
        // gives θ; a 90° turn has x = w ≈ 0.707 and gives 90. Any y or z part is ignored.
        float angle = 2 * MathF.Atan2(q.x, q.w) * 180 / MathF.PI;
        // The atan2 result doubled lies in (-360, 360]; adding 360 and taking % 360 maps it into
        // [0, 360), so -30 prints as 330.
        Console.WriteLine("rope angle " + F((angle + 360) % 360) + "; jump " + (scene.jumper.jumpAnim["Jump"].isPlaying ? "plays" : "does not play"));
    }

    /// <summary>
    /// Uses the invariant culture, so output uses a dot and two decimals on any machine.
    /// </summary>
    static string F(float value)
    {
        return value.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
