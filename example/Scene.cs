/*
 * Builds the game's objects and components in code inside Engine.Load, so nothing wakes until the
 * whole graph and the caller's setup are in place. It then sets the fields that connect scripts to
 * each other and to their UI objects. The three game items (rope, lumber, car) become
 * EpicGame.gameItem in that index order, which "open N" and the tests rely on. Objects made
 * through Toggled start off and go into toggled, and labels made through Label go into labels; the
 * host prints both lists. The lumber item carries a Simple lock and the car a Shop lock, both
 * registered with the shop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, made in code instead of a Unity scene file: the objects, their scripts and
/// the fields that the inspector would wire. The example host and the tests load it.
/// </summary>
public class Scene
{
    public AdMob adMob;
    public RewardedVideoController shop;
    public EpicGame epicGame;
    public EpicSelect epicSelect;
    public TimeBasedItem freeGift, videoGift;
    public JumpRopeCont rope;
    public LilBastardControl jumper;
    /// <summary>
    /// Colliders tagged "Man" and "Add" that the rope object receives as trigger contacts.
    /// </summary>
    public Collider man, add;
    public AxeAnim axeAnim;
    public LamberController lamber;
    public ScrollEvent powerTap, accTap;
    public Unit unit;
    /// <summary>
    /// Two puddles, both tagged "Water"; the host's "splash N" and the tests index into this array.
    /// </summary>
    public DirtyPuddle[] puddles = new DirtyPuddle[2];
    // What the host prints: every label, and every object that can be turned on or off.
    public List<UILabel> labels = new List<UILabel>();
    public List<GameObject> toggled = new List<GameObject>();

    /// <param name="setup">Changes inspector values once the objects are made, before they wake.</param>
    public Scene(Action<Scene> setup = null)
    {
        // Engine.Load first drops every object of the previous scene, so making a new Scene
        // replaces the old one rather than adding to it.
        Engine.Load(() =>
        {
            Build();
            // Runs after Build, so the caller can override any value Build set. While loading is
            // on, its SetActive and AddComponent calls send no messages.
            setup?.Invoke(this);
        });
    }

    void Build()
    {
        adMob = new GameObject("AdMob").AddComponent<AdMob>();
        // Starts on; the host's "novideo" flag and some tests turn it off in setup.
        adMob.useRewardBasedVideo = true;

        // Rope game (item 0): the rope turns the item itself.
        GameObject ropeItem = Toggled("Rope");
        rope = ropeItem.AddComponent<JumpRopeCont>();
        // The rope turns its own object, so Look reads the rope angle from this item's rotation.
        rope.jumpRope = ropeItem;
        rope.rotationSpeed = 2;
        jumper = new GameObject("LilBastard").AddComponent<LilBastardControl>();
        jumper.jumpAnim = jumper.gameObject.AddComponent<Animation>();
        // Reading the indexer registers the "Jump" clip, so the animation has a clip to play.
        jumper.jumpAnim["Jump"].speed = 1;
        jumper.jumpSpeed = 1.5f;
        man = Tagged("Man", "Man");
        add = Tagged("Add", "Add");

        // Lumber game (item 1): the bars run from 0 to 1 in two seconds; the axe drops in ten frames.
        GameObject lumber = Toggled("Lumber");
        axeAnim = lumber.AddComponent<AxeAnim>();
        axeAnim.Axe = new GameObject("Axe");
        axeAnim.Axe.transform.localPosition = new Vector3(0, 1, 0);
        axeAnim.animMaxY = 1;
        axeAnim.animMinY = 0;
        axeAnim.factorY = -0.1f;
        axeAnim.animMaxZ = 0;
        axeAnim.animMinZ = -25;
        axeAnim.factorZ = -3;
        lamber = lumber.AddComponent<LamberController>();
        lamber.powerSwitch = true;
        lamber.accSwitch = true;
        lamber.pingPongFactor = 0.5f;
        lamber.stumpWhole = new GameObject("StumpWhole");
        // Made without Toggled, so the whole stump starts on; it is still added to toggled so Look
        // lists it.
        toggled.Add(lamber.stumpWhole);
        lamber.stumpLeft = new[] { Toggled("StumpLeft0"), Toggled("StumpLeft1"), Toggled("StumpLeft2") };
        lamber.stumpRight = new[] { Toggled("StumpRight0"), Toggled("StumpRight1"), Toggled("StumpRight2") };
        lamber.cracks = new[] { Toggled("Crack0"), Toggled("Crack1"), Toggled("Crack2") };
        LockItem lumberLock = lumber.AddComponent<LockItem>();
        // Lumber is unlocked by a rewarded video, so opening it shows the simple lock panel while
        // it is locked.
        lumberLock.typeLock = TypeOfLock.Simple;
        lamber.powerBar = new GameObject("Power").AddComponent<Slider>();
        powerTap = lamber.powerBar.gameObject.AddComponent<ScrollEvent>();
        // Each tap handler gets the controller it stops a bar on.
        powerTap.LC = lamber;
        lamber.accBar = new GameObject("Acc").AddComponent<Scrollbar>();
        accTap = lamber.accBar.gameObject.AddComponent<ScrollEvent>();
        accTap.LC = lamber;

        // Car game (item 2): five contacts dirty a part; a puddle lasts six.
        GameObject car = Toggled("Car");
        unit = car.AddComponent<Unit>();
        unit.meshes = new[] { Part("Body"), Part("Roof") };
        unit.dirtyValue = 0.2f;
        LockItem carLock = car.AddComponent<LockItem>();
        // The car is bought with coins, so it uses the shop lock panel and dialog.
        carLock.typeLock = TypeOfLock.Shop;
        for (int i = 0; i < puddles.Length; i++)
        {
            // The DirtyPuddle sits on the same object as the tagged collider, so a contact passes
            // the car a collider it can check by tag.
            puddles[i] = Tagged("Puddle" + i, "Water").gameObject.AddComponent<DirtyPuddle>();
            puddles[i].endPositionY = -1;
        }

        shop = new GameObject("RewardedVideoController").AddComponent<RewardedVideoController>();
        shop.autogenerateShopPrices = true;
        // Lumber is first in this list and the car second; the tests address them as lockItems[0]
        // and [1].
        shop.lockItems.Add(lumberLock);
        shop.lockItems.Add(carLock);
        shop.currencyLabel = Label("Coins");
        shop.multiplierLabel = Label("Multiplier");
        // The multiplier label hangs under a panel that the tests expect to turn on and off with
        // the shop lock UI. The parent here is only a reference and does not move the label.
        shop.multiplierLabel.transform.parent = Toggled("MultiplierPanel").transform;
        shop.currentLockItemPriceLabel = Label("LockPrice");
        shop.buyPriceLabel = Label("BuyPrice");
        shop.rewardAmountLabel = Label("RewardAmount");
        shop.simpleLockUI = Toggled("SimpleLockPanel");
        shop.simpleLockDialogUI = Toggled("SimpleLockDialog");
        shop.shopLockUI = Toggled("ShopLockPanel");
        shop.shopLockDialogUI = Toggled("ShopLockDialog");
        shop.rewardDialogUI = Toggled("RewardDialog");
        // The clip names are what AudioSource prints, and the tests look for "success" and "deny"
        // in the console output.
        shop.successSound = new AudioClip { name = "success" };
        shop.denySound = new AudioClip { name = "deny" };

        freeGift = new GameObject("FreeGift").AddComponent<TimeBasedItem>();
        // The free gift and the video gift differ only in rewardType, which selects the reward
        // they give.
        freeGift.rewardType = TypeOfReward.Free;
        videoGift = new GameObject("VideoGift").AddComponent<TimeBasedItem>();
        videoGift.rewardType = TypeOfReward.Video;

        epicSelect = new GameObject("EpicSelect").AddComponent<EpicSelect>();
        // ShowEndGame turns this panel on at the end of a game.
        epicSelect.endGamePanel = Toggled("EndGame");

        epicGame = new GameObject("EpicGame").AddComponent<EpicGame>();
        // Index order 0 rope, 1 lumber, 2 car.
        epicGame.gameItem = new[] { ropeItem, lumber, car };
        epicGame.gameWorld = Toggled("GameWorld");
        epicGame.generalCanvas = Toggled("Canvas");
        epicGame.result = Label("Result");
        epicGame.LC = lamber;
        epicGame.JRC = rope;
        // EpicGame and the lumber controller reference each other, so each can call the other
        // after waking.
        lamber.EG = epicGame;
    }

    /// <summary>
    /// Called only while loading, so SetActive(false) sends no OnDisable, and the object's scripts
    /// stay unawoken until it is first turned on.
    /// </summary>
    GameObject Toggled(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        toggled.Add(go);
        return go;
    }

    UILabel Label(string name)
    {
        UILabel label = new GameObject(name).AddComponent<UILabel>();
        labels.Add(label);
        return label;
    }

    /// <summary>
    /// The collider's object carries the tag, so a receiving script can check it with CompareTag.
    /// </summary>
    static Collider Tagged(string name, string tag)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        return go.AddComponent<Collider>();
    }

    /// <summary>
    /// The first material stays opaque white. The second starts transparent, and its alpha is what
    /// rises as the part gets dirty.
    /// </summary>
    static SkinnedMeshRenderer Part(string name)
    {
        SkinnedMeshRenderer part = new GameObject(name).AddComponent<SkinnedMeshRenderer>();
        part.materials = new[] { new Material(), new Material { color = new Color(1, 1, 1, 0) } };
        return part;
    }
}
