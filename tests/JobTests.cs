/*
 * xUnit tests that build the scene, play frames and call the game's scripts directly. They check
 * game flow, chopping, dirt, coins, locks, gifts and saved values. Load wipes the saved prefs
 * unless clean is false; the tests that pass false reload on top of what the previous scene saved,
 * which is how persistence is checked. Output captures the console, so sound clips can be detected
 * by name. The tests share static instances and the prefs file, so they must run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The scripts share static Instances and the saved prefs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// The same step the host uses, so frame counts match between tests and the host.
    /// </summary>
    const float frame = 1 / 60f;

    static Scene Load(Action<Scene> setup = null, bool clean = true)
    {
        // DeleteAll empties both memory and the prefs file.
        if (clean)
            PlayerPrefs.DeleteAll();
        Scene scene = new Scene(setup);
        // One frame so Start runs on every script that is on at load.
        Engine.Frame(frame);
        return scene;
    }

    static void Wait(float seconds)
    {
        // Runs frames until the count reaches seconds / frame, rounding up rather than to the
        // nearest: 0.1 s gives 6 frames and 0.55 s gives 33.
        for (int i = 0; i < seconds / frame; i++)
            Engine.Frame(frame);
    }

    static string Output(Action act)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // The sound lines go to the console, so they are captured here. The finally block restores
        // the console even when act throws.
        Console.SetOut(output);
        try
        {
            act();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    static void Contact(Component self, Component other)
    {
        // The other object's collider is sent, so the receiver can read its tag.
        self.gameObject.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
    }

    [Fact]
    public void Open_TurnsOnTheGameAndHandsTheAxeOn()
    {
        Scene scene = Load();
        scene.epicGame.Open(1);
        Assert.True(scene.epicGame.gameItem[1].activeSelf && scene.epicGame.gameWorld.activeSelf && scene.epicGame.generalCanvas.activeSelf);
        Assert.True(scene.epicGame.gameStarted);
        Assert.Same(scene.axeAnim, scene.lamber.AA);
        // Lumber is still locked after a clean load, so its simple lock panel shows as soon as it
        // opens.
        Assert.True(scene.shop.simpleLockUI.activeSelf);
    }

    [Fact]
    public void GameOver_AddsTheRewardAndShowsTheResult()
    {
        Scene scene = Load();
        scene.epicGame.Open(1);
        // Set directly instead of playing the game; GameOver then pays out and also saves the
        // balance under "shopcurrency".
        scene.epicGame.currenJumps = 4;
        scene.epicGame.GameOver();
        Assert.Equal(50, scene.shop.currency);
        Assert.Equal(50, PlayerPrefs.GetInt("shopcurrency", 0));
        Assert.Equal("YOU RESULT: 4", scene.epicGame.result.text);
        Assert.True(scene.epicSelect.endGamePanel.activeSelf);
        Assert.False(scene.epicGame.gameItem[1].activeSelf || scene.epicGame.gameWorld.activeSelf || scene.epicGame.generalCanvas.activeSelf);
    }

    [Fact]
    public void JumpRope_TurnsCountsAndEnds()
    {
        Scene scene = Load();
        // Before Open the rope object is off, so nothing turns it and the rotation stays the
        // identity (w = 1).
        Wait(0.1f);
        Assert.Equal(1, scene.rope.jumpRope.transform.rotation.w);
        scene.epicGame.Open(0);
        Wait(0.1f);
        // Once the game is on, the rope turns about x, so x becomes positive.
        Assert.True(scene.rope.jumpRope.transform.rotation.x > 0);
        // An Add contact counts one jump, and a Man contact ends the game, paying 10 coins for
        // that one jump.
        Contact(scene.rope, scene.add);
        Assert.Equal(1, scene.epicGame.currenJumps);
        Contact(scene.rope, scene.man);
        Assert.False(scene.epicGame.gameStarted);
        Assert.Equal(10, scene.shop.currency);
        // A new game counts from zero.
        scene.epicGame.Open(0);
        Contact(scene.rope, scene.man);
        Assert.Equal("YOU RESULT: 0", scene.epicGame.result.text);
        // The second game ends with 0 jumps and adds nothing, so the balance stays at 10.
        Assert.Equal(10, scene.shop.currency);
    }

    [Fact]
    public void Jump_PlaysAtTheSpeedSetAtStart()
    {
        Scene scene = Load();
        scene.jumper.Jump();
        Assert.True(scene.jumper.jumpAnim["Jump"].isPlaying);
        // Scene set the clip speed to 1 and jumpSpeed to 1.5, so the expected 1.5 shows the clip
        // speed is taken from jumpSpeed.
        Assert.Equal(1.5f, scene.jumper.jumpAnim["Jump"].speed);
    }

    [Fact]
    public void Chop_TapsStopTheBarsAndTheAxeResolvesThenRises()
    {
        Scene scene = Load();
        scene.epicGame.Open(1);
        Wait(0.5f);
        // While it runs, the bar's value mirrors the controller's ping-pong value.
        Assert.Equal(scene.lamber.powerBarPingPong, scene.lamber.powerBar.value);
        Assert.True(scene.lamber.powerBar.value > 0);
        scene.powerTap.OnPointerDown(new PointerEventData());
        scene.accTap.OnPointerDown(new PointerEventData());
        // After the taps, both stopped values are set to 0.9, so the result does not depend on
        // where the bars stood. Power 0.9 with accuracy 0.9 gives StumpRight0, as in the Felling
        // theory below.
        scene.lamber.powerBarPingPong = 0.9f;
        scene.lamber.accBarPingPong = 0.9f;
        Wait(0.5f);
        // Half a second later the axe is moving down and below half its start height, and the
        // whole stump is still on.
        Assert.True(scene.axeAnim.down && scene.axeAnim.Axe.transform.localPosition.y < 0.5f);
        Assert.True(scene.lamber.stumpWhole.activeSelf);
        Wait(0.55f);
        // The axe now rises and the right quarter piece is shown, while the power bar stays
        // stopped.
        Assert.True(scene.axeAnim.up && scene.lamber.stumpRight[0].activeSelf);
        Assert.False(scene.lamber.powerSwitch);
        Wait(1.1f);
        // About a second later both bars run again.
        Assert.True(scene.lamber.powerSwitch && scene.lamber.accSwitch);
    }

    [Fact]
    public void DirtyCar_DirtiesEachPartSinksThePuddlesAndEnds()
    {
        Scene scene = Load();
        scene.epicGame.Open(2);
        // The car was off at the load frame, so this extra frame is the one that sends its scripts
        // Start.
        Engine.Frame(frame);
        Contact(scene.unit, scene.puddles[0]);
        // One contact adds dirtyValue 0.2 to the body's alpha and lowers the puddle by 0.2.
        Assert.Equal(0.2f, scene.unit.meshes[0].materials[1].color.a);
        Assert.Equal(-0.2f, scene.puddles[0].transform.position.y, 3);
        for (int i = 1; i < 6; i++)
            Contact(scene.unit, scene.puddles[0]);
        // Six contacts in all: five fill the body (5 × 0.2 = 1) and the sixth starts the roof, and
        // after the sixth the puddle is gone.
        Assert.False(scene.puddles[0].gameObject.activeSelf);
        Assert.Equal(0.2f, scene.unit.meshes[1].materials[1].color.a);
        for (int i = 0; i < 4; i++)
            Contact(scene.unit, scene.puddles[1]);
        // Ten contacts so far and the game is still on; the eleventh ends it.
        Assert.True(scene.epicGame.gameStarted);
        Contact(scene.unit, scene.puddles[1]);
        Assert.False(scene.epicGame.gameStarted);
    }

    [Fact]
    public void Coins_AreSavedLoadedAndDebugGivesThemAll()
    {
        Scene scene = Load();
        scene.shop.FreeReward();
        scene.shop.VideoReward();
        scene = Load(null, false);
        // After the reload without a wipe, 500 from the free reward plus 2000 from the video
        // reward are loaded and shown.
        Assert.Equal("2500", scene.shop.currencyLabel.text);
        scene = Load(s => s.shop.debug = true);
        // With debug on, the balance is 999999 and opening lumber shows no lock panel.
        Assert.Equal(999999, scene.shop.currency);
        scene.epicGame.Open(1);
        Assert.False(scene.shop.simpleLockUI.activeSelf);
    }

    [Fact]
    public void Gifts_GiveTheirAmountOnYesAndNothingOnClose()
    {
        Scene scene = Load();
        // The same message a tap on the gift sends.
        scene.freeGift.gameObject.SendMessage("OnClick");
        Assert.True(scene.shop.rewardDialogUI.activeSelf);
        Assert.Equal("+500", scene.shop.rewardAmountLabel.text);
        Assert.Contains("success", Output(scene.shop.RewardDialogYes));
        Assert.Equal(500, scene.shop.currency);
        Assert.False(scene.shop.rewardDialogUI.activeSelf);
        scene.videoGift.gameObject.SendMessage("OnClick");
        Assert.Contains("success", Output(scene.shop.RewardDialogYes));
        // The video gift adds 2000, bringing the balance from 500 to 2500.
        Assert.Equal(2500, scene.shop.currency);
        scene.videoGift.gameObject.SendMessage("OnClick");
        scene.shop.CloseRewardDialog();
        Assert.False(scene.shop.rewardDialogUI.activeSelf);
        // Closing the dialog drops the pending gift, so a later "video shown" event adds nothing.
        scene.adMob.ShowVideoBanner();
        Assert.Equal(2500, scene.shop.currency);
    }

    static LockItem OpenLock(Scene scene, int index)
    {
        scene.epicGame.Open(index);
        LockItem item = scene.epicGame.activeGameItem.GetComponent<LockItem>();
        // Selects the lock before any dialog is shown, as the host's lock command does.
        scene.shop.SetLockItem(item);
        return item;
    }

    [Fact]
    public void UnlockByVideo_UnlocksForGood()
    {
        Scene scene = Load();
        LockItem item = OpenLock(scene, 1);
        scene.shop.ShowSimpleLockDialog();
        Assert.Equal("1.25", scene.shop.multiplierLabel.text);
        Assert.Contains("success", Output(scene.shop.SimpleLockDialogYes));
        Assert.True(item.available);
        Assert.False(scene.shop.simpleLockUI.activeSelf || scene.shop.simpleLockDialogUI.activeSelf);
        // The reload keeps the prefs, so the saved unlock keeps the panel hidden.
        scene = Load(null, false);
        scene.epicGame.Open(1);
        Assert.False(scene.shop.simpleLockUI.activeSelf);
    }

    [Fact]
    public void VideoNotShown_DeniesAndStaysLocked()
    {
        // With no video ready, ShowVideoBanner raises the "not shown" event.
        Scene scene = Load(s => s.adMob.videoReady = false);
        LockItem item = OpenLock(scene, 1);
        scene.shop.ShowSimpleLockDialog();
        Assert.Contains("deny", Output(scene.shop.SimpleLockDialogYes));
        Assert.False(item.available || scene.shop.simpleLockDialogUI.activeSelf);
        Assert.True(scene.shop.simpleLockUI.activeSelf);
        // The failed attempt clears the selected lock item.
        Assert.Null(scene.shop.currentLockItem);
    }

    [Fact]
    public void BuyWithCoins_RefusesTooFewThenBuys()
    {
        Scene scene = Load();
        LockItem item = OpenLock(scene, 2);
        scene.shop.ShowShopLockDialog();
        // The car's price is generated because autogenerateShopPrices is on; the buy label shows
        // it as a negative amount.
        Assert.Equal("1250", scene.shop.currentLockItemPriceLabel.text);
        Assert.Equal("-1250", scene.shop.buyPriceLabel.text);
        scene.shop.AddCurrency(1249);
        // 1249 is one coin short, so the purchase is denied, the balance is kept and the dialog
        // stays open.
        Assert.Contains("deny", Output(scene.shop.ShopLockDialogYes));
        Assert.Equal(1249, scene.shop.currency);
        Assert.False(item.available);
        Assert.True(scene.shop.shopLockDialogUI.activeSelf);
        scene.shop.AddCurrency(51);
        Assert.Contains("success", Output(scene.shop.ShopLockDialogYes));
        // 1249 + 51 = 1300, and 1300 - 1250 = 50, which is saved.
        Assert.Equal(50, PlayerPrefs.GetInt("shopcurrency", 0));
        Assert.True(item.available);
        Assert.False(scene.shop.shopLockDialogUI.activeSelf || scene.shop.shopLockUI.activeSelf);
        // 2500 is the clean-load video reward of 2000 raised once a shop item is owned, as the
        // VideoReward theory shows.
        Assert.Equal(2500, scene.shop.videoRewardAmount);
        // A shop item in the first place costs nothing rather than paying out.
        scene = Load(s => s.shop.lockItems[0].typeLock = TypeOfLock.Shop);
        // The first lock item set to Shop gets price 0.
        Assert.Equal(0, scene.shop.lockItems[0].price);
    }

    [Fact]
    public void LockDisplay_ShownWhileLockedClosedWhenHidden()
    {
        Scene scene = Load();
        LockItem item = OpenLock(scene, 2);
        Assert.True(scene.shop.shopLockUI.activeSelf && scene.shop.multiplierLabel.transform.parent.gameObject.activeSelf);
        // Disabling the lock item sends OnDisable, which closes its lock UI; enabling it sends
        // OnEnable, which shows the UI again while the item is still locked.
        item.enabled = false;
        Assert.False(scene.shop.shopLockUI.activeSelf || scene.shop.multiplierLabel.transform.parent.gameObject.activeSelf);
        item.enabled = true;
        Assert.True(scene.shop.shopLockUI.activeSelf);
    }

    [Fact]
    public void GlobalLock_StaysSelectedUntilItIsLifted()
    {
        Scene scene = Load();
        LockItem global = scene.shop.lockItems[0];
        global.useGlobalLock = true;
        scene.shop.SetLockItem(global);
        // With a global lock selected, selecting another item is refused and prints a line
        // containing "2 GlobalLocks".
        Assert.Contains("2 GlobalLocks", Output(() => scene.shop.SetLockItem(scene.shop.lockItems[1])));
        scene.shop.CloseSimpleLockDialog();
        // Closing the dialog keeps a global lock selected until its flag is cleared.
        Assert.Same(global, scene.shop.currentLockItem);
        global.useGlobalLock = false;
        scene.shop.CloseSimpleLockDialog();
        Assert.Null(scene.shop.currentLockItem);
    }

    [Fact]
    public void NoRewardedVideo_TurnsTheControllerOffAndCoinsStillWork()
    {
        Scene scene = Load(s => s.adMob.useRewardBasedVideo = false);
        // Without rewarded video the shop's object is turned off, yet GameOver below still adds 20
        // coins for 2 rope jumps.
        Assert.False(scene.shop.gameObject.activeSelf);
        Assert.DoesNotContain("success", Output(scene.adMob.ShowVideoBanner));
        scene.epicGame.Open(0);
        scene.epicGame.currenJumps = 2;
        scene.epicGame.GameOver();
        Assert.Equal("20", scene.shop.currencyLabel.text);
    }

    [Fact]
    public void Helpers_ForCallers()
    {
        int loads = 0;
        RewardedVideoController.RVLoadedEvent onLoad = () => loads++;
        RewardedVideoController.OnRewardedVideoControllerLoad += onLoad;
        PlayerPrefs.DeleteAll();
        Scene scene = new Scene();
        // The load event does not fire while the scene is built and woken, only on the first
        // frame.
        Assert.Equal(0, loads);
        Engine.Frame(frame);
        RewardedVideoController.OnRewardedVideoControllerLoad -= onLoad;
        Assert.Equal(1, loads);
        // Index 1 gives multiplier 1 and index 4 gives 3.
        Assert.Equal(1, scene.shop.GetItemRewardMultiplierByIndex(1));
        Assert.Equal(3, scene.shop.GetItemRewardMultiplierByIndex(4));
        scene.shop.AddCurrency(100);
        // A balance equal to the price is enough.
        Assert.True(scene.shop.CanBuy(100));
        Assert.False(scene.shop.CanBuy(101));
    }

    /// <summary>
    /// 3725 s is 1 h 2 min 5 s and prints hours and minutes only. 125.7 s drops its fraction to
    /// "2m:05s". Exactly 3600 s still uses the minute form.
    /// </summary>
    [Theory]
    [InlineData(3725f, "1h:02m")]
    [InlineData(125.7f, "2m:05s")]
    [InlineData(3600f, "60m:00s")]
    public void SecondsToTime_HourAndMinuteForms(float seconds, string expected)
    {
        Assert.Equal(expected, RewardedVideoController.SecondsToTime(seconds));
    }

    /// <summary>
    /// Index 1 turns 30 into 37, while the out-of-range indexes -1 and 99 add the raw value.
    /// </summary>
    [Theory]
    [InlineData(30, 1, 37)]
    [InlineData(10, -1, 10)]
    [InlineData(10, 99, 10)]
    public void AddCurrency_ScalesByTheItemOrAddsTheRawValue(int value, int itemIndex, int added)
    {
        Scene scene = Load();
        Assert.Equal(added, scene.shop.AddCurrency(value, itemIndex));
        Assert.Equal(added, scene.shop.currency);
    }

    [Theory]
    [InlineData(2000, 2500)]
    [InlineData(1850, 2250)]
    [InlineData(90, 110)]
    public void VideoReward_OwnedShopItemAddsARoundedQuarter(int baseReward, int expected)
    {
        PlayerPrefs.DeleteAll();
        // Saved after the wipe and loaded with clean = false, so the unlock is present when the
        // controller wakes.
        PlayerPrefs.SetInt("lockitem3", 1);
        Scene scene = Load(s => s.shop.videoRewardAmount = baseReward, false);
        Assert.Equal(expected, scene.shop.videoRewardAmount);
    }

    [Fact]
    public void ClearPrefsOnStart_WipesTheBalanceAndUnlocks()
    {
        Scene scene = Load();
        scene.shop.AddCurrency(300);
        scene.shop.lockItems[0].Unlock();
        // The 300 coins and the unlock saved by the previous scene are wiped on start.
        scene = Load(s => s.shop.clearPrefsOnStart = true, false);
        Assert.Equal(0, scene.shop.currency);
        Assert.DoesNotContain(scene.shop.lockItems, item => item.available);
    }

    // Resolves one chop with both bars stopped at these values.
    static void Chop(Scene scene, float accuracy, float power)
    {
        // Sets the state the taps would leave and calls Felling directly, so no frames pass.
        scene.lamber.powerSwitch = false;
        scene.lamber.accSwitch = false;
        scene.lamber.hit = true;
        scene.lamber.accBarPingPong = accuracy;
        scene.lamber.powerBarPingPong = power;
        scene.lamber.Felling();
    }

    static string[] PiecesOn(Scene scene)
    {
        LamberController lc = scene.lamber;
        // Pieces are listed in the order whole, left, right, cracks, which the expected strings
        // follow.
        return new[] { lc.stumpWhole }.Concat(lc.stumpLeft).Concat(lc.stumpRight).Concat(lc.cracks)
            .Where(piece => piece.activeSelf).Select(piece => piece.name).ToArray();
    }

    static Scene LoadLumber()
    {
        Scene scene = Load();
        scene.epicGame.Open(1);
        return scene;
    }

    /// <summary>
    /// A strong chop (power 0.9) takes a left quarter below accuracy 0.5 and a right quarter from
    /// 0.5 up. A weak one (power 0.3) leaves the stump whole with a crack: 0.1 gives Crack0, 0.25
    /// and 0.6 give Crack1, and 0.75 gives Crack2.
    /// </summary>
    [Theory]
    [InlineData(0.1f, 0.9f, "StumpLeft0")]
    [InlineData(0.3f, 0.9f, "StumpLeft0")]
    [InlineData(0.9f, 0.9f, "StumpRight0")]
    [InlineData(0.5f, 0.9f, "StumpRight0")]
    [InlineData(0.1f, 0.3f, "StumpWhole,Crack0")]
    [InlineData(0.6f, 0.3f, "StumpWhole,Crack1")]
    [InlineData(0.25f, 0.3f, "StumpWhole,Crack1")]
    [InlineData(0.75f, 0.3f, "StumpWhole,Crack2")]
    public void Felling_QuarterHitsOnAStrongChopAndCracksOnAWeakOne(float accuracy, float power, string piecesOn)
    {
        Scene scene = LoadLumber();
        Chop(scene, accuracy, power);
        Assert.Equal(piecesOn, string.Join(",", PiecesOn(scene)));
    }

    [Fact]
    public void Felling_WeakChopsAddUpAndACountedRoundSwapsInTheDeeperPiece()
    {
        Scene scene = LoadLumber();
        Chop(scene, 0.9f, 0.5f);
        Chop(scene, 0.9f, 0.4f);
        // Two weak chops on the right side with power 0.5 and 0.4 add up to a quarter hit:
        // StumpRight0 shows, one round is counted and the running total resets to 0.
        Assert.Equal("StumpRight0", string.Join(",", PiecesOn(scene)));
        Assert.Equal(1, scene.lamber.roundFelling);
        Assert.Equal(0, scene.lamber.roundBetweenFelling);
        Chop(scene, 0.9f, 0.9f);
        // The next strong chop on the same side swaps in the deeper piece, StumpRight1.
        Assert.Equal("StumpRight1", string.Join(",", PiecesOn(scene)));
    }

    [Fact]
    public void Felling_TheUncutSideMissesAndCountsNoRoundThroughTheTotal()
    {
        Scene scene = LoadLumber();
        Chop(scene, 0.9f, 0.9f);
        Chop(scene, 0.6f, 0.5f);
        Chop(scene, 0.1f, 0.4f);
        Assert.True(scene.lamber.miss);
        // The weak right chop at accuracy 0.6 adds Crack1, and the chop on the uncut left side
        // misses.
        Assert.Equal("StumpRight0,Crack1", string.Join(",", PiecesOn(scene)));
        Assert.Equal(1, scene.lamber.roundFelling);
        // No round is counted, and the total holds 0.5 + 0.4 = 0.9 from the last two chops.
        Assert.Equal(0.9f, scene.lamber.roundBetweenFelling, 4);
    }
}
