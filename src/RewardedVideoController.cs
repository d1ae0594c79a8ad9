using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton that keeps the shared coin balance, the lock items and the reward amounts, and reacts
/// to the static AdMob rewarded video events.
/// </summary>
public class RewardedVideoController : MonoBehaviour {

    public static RewardedVideoController Instance;
    public delegate void RVLoadedEvent();
    public static event RVLoadedEvent OnRewardedVideoControllerLoad;

    [Header("Clear All Player Prefs")]
    public bool clearPrefsOnStart;

    public bool debug;

    [Header("LockItem Settings")]
    public LockItem currentLockItem;
    public List<LockItem> lockItems = new List<LockItem>();
    /// <summary>
    /// Lock items read entry itemIndex - 1, and item indices start at 2, so the first lock item
    /// reads entry 1. AddCurrency indexes this array directly. The array needs at least
    /// lockItems.Count + 1 entries.
    /// </summary>
    public float[] itemsRewardMultiplier = { 1f, 1.25f, 1.25f, 2f, 3f, 4f, 5f };
    public int videoRewardAmount = 2000; // The amount added to the balance when watch a video
    public int freeRewardAmount = 500; // The amount added to the balance for a free reward

    [Header("Shop Settings")]
    public bool autogenerateShopPrices;
    public int currency; // The amount of currency the player currently has
    public UILabel multiplierLabel; // The label with the reward multiplier field
    public UILabel currencyLabel; // The currency label field
    public UILabel currentLockItemPriceLabel; // The label with the price field on the shop dialog
    public UILabel buyPriceLabel; // The label with the price field on the shop ui panel

    [Header("Simple Lock UI")]
    public GameObject simpleLockUI; // UI element for simple lock item
    public GameObject simpleLockDialogUI; // Dialog for simple lock item

    [Header("Shop Lock UI")]
    public GameObject shopLockUI; // UI element for shop lock item
    public GameObject shopLockDialogUI; // Dialog for shop lock item

    [Header("Reward Settings")]
    public GameObject rewardDialogUI;
    public UILabel rewardAmountLabel; // The label with the reward amount
    private TimeBasedItem currentTimeBasedItem;

    [Header("Audio Settings")]
    public AudioClip successSound;
    public AudioClip denySound;
    private AudioSource aSource;

    private List<LockItem> shopItems = new List<LockItem>();
    /// <summary>
    /// The video reward before shop bonuses. CheckForVideoRewardIncrease rebuilds videoRewardAmount
    /// from this value, so bonuses never stack.
    /// </summary>
    private int startVideoRewardAmount;
    private TypeOfReward currentRewardType;

    /// <summary>
    /// Add currency when press a free reward button
    /// </summary>
    public void FreeReward()
    {
        AddCurrency(freeRewardAmount);
    }

    /// <summary>
    /// Add currency when press a free video reward button
    /// </summary>
    public void VideoReward()
    {
        AddCurrency(videoRewardAmount);
    }

    /// <summary>
    /// The AdMob events are static and would keep this instance alive after it is gone, so these
    /// must match the subscriptions made in Awake.
    /// </summary>
    private void OnDisable()
    {
        AdMob.OnRewardedVideoShown -= PlaySuccess;
        AdMob.OnRewardedVideoShown -= CloseRewardDialog;
        AdMob.OnRewardedVideoShown -= CloseSimpleLockDialog;
        AdMob.OnRewardedVideoShown -= CloseShopLockDialog;

        AdMob.OnRewardedVideoNotShown -= PlayDeny;
        AdMob.OnRewardedVideoNotShown -= CloseRewardDialog;
        AdMob.OnRewardedVideoNotShown -= CloseSimpleLockDialog;
        AdMob.OnRewardedVideoNotShown -= CloseShopLockDialog;
    }

    private void Awake()
    {
        Instance = this;

        AdMob.OnRewardedVideoShown += PlaySuccess;
        AdMob.OnRewardedVideoShown += CloseRewardDialog;
        AdMob.OnRewardedVideoShown += CloseSimpleLockDialog;
        AdMob.OnRewardedVideoShown += CloseShopLockDialog;

        AdMob.OnRewardedVideoNotShown += PlayDeny;
        AdMob.OnRewardedVideoNotShown += CloseRewardDialog;
        AdMob.OnRewardedVideoNotShown += CloseSimpleLockDialog;
        AdMob.OnRewardedVideoNotShown += CloseShopLockDialog;

        // Capture the base before CheckForVideoRewardIncrease raises videoRewardAmount. The free
        // reward then becomes a quarter of it, replacing any inspector value: 2000 / 4 = 500.
        startVideoRewardAmount = videoRewardAmount;
        freeRewardAmount = videoRewardAmount / 4;

        UpdateRewardLabel();

        // Deactivating here runs OnDisable, which removes the handlers added above. The rest of
        // Awake still runs, because the return only leaves CheckForVideoAds.
        CheckForVideoAds();

        InitAudioSource();

        if (clearPrefsOnStart)
            PlayerPrefs.DeleteAll();

        InitLockItems();

        currency = PlayerPrefs.GetInt("shopcurrency", 0);

        // The debug balance is only in memory, but the next AddCurrency call saves it.
        if (debug)
        {
            currency = 999999;
        }

        UpdateCurrencyUI();
    }


    /// <summary>
    /// Raised in Start rather than Awake, so Instance and the balance are already set when
    /// listeners react.
    /// </summary>
    private void Start()
    {
        if(OnRewardedVideoControllerLoad != null)
        {
            OnRewardedVideoControllerLoad();
        }
    }

    /// <summary>
    /// If rewarded video is not used, deactivate this gameobject
    /// </summary>
    private void CheckForVideoAds()
    {
        if (AdMob.Instance != null)
        {
            if (AdMob.Instance.useRewardBasedVideo == false)
            {
                gameObject.SetActive(false);
                return;
            }
        }
    }

    /// <summary>
    /// Sets the index field on each lock item with his value in the array
    /// This field is used to know what is the current item when compute the reward multiplier value and when this item is purchased
    /// </summary>
    void InitLockItems()
    {
        if (lockItems.Count == 0)
        {
            Debug.LogError("Lock items array is empty!");
        }

        // Starts at 2, so every lookup by itemIndex into itemsRewardMultiplier subtracts 1.
        int tempIndex = 2;

        foreach (LockItem lockItem in lockItems)
        {
            lockItem.itemIndex = tempIndex;
            lockItem.InitLockItem();
  
            if (lockItem.typeLock == TypeOfLock.Shop)
            {
                if (autogenerateShopPrices)
                    lockItem.price = freeRewardAmount * Mathf.Max(tempIndex - 3, 0) + (int)(startVideoRewardAmount / 2 * ((tempIndex - 2) * itemsRewardMultiplier[tempIndex - 1]));

                // Only shop items count toward the video reward bonus.
                shopItems.Add(lockItem);
            }

            tempIndex++;

            if(debug)
            {
                lockItem.enabled = false;
            }
        }

        CheckForVideoRewardIncrease();
    }

    /// <summary>
    /// Creates an audio source for playing the success or deny sound
    /// </summary>
    void InitAudioSource()
    {
        aSource = gameObject.AddComponent<AudioSource>();
        // A value of 0 makes the sound fully 2D, so its volume does not depend on the listener
        // position.
        aSource.spatialBlend = 0f;
    }

    /// <summary>
    /// Saves selected lock item in memory
    /// </summary>
    /// <param name="item"></param>
    public void SetLockItem(LockItem item)
    {
        if (currentLockItem != null)
        {
            // An item with a global lock is never replaced. The new item is ignored and the old
            // one stays selected.
            if (currentLockItem.useGlobalLock)
            {
                Debug.LogError("2 GlobalLocks at the same time!");
                return;
            }
        }

        currentLockItem = item;

        if (currentLockItem.typeLock == TypeOfLock.Simple)
        {
            // When the video is shown, this handler unlocks the item. ClearLockItem removes it
            // again. If a handler that runs earlier removes it during the same event, Unlock still
            // runs, because the invocation list is fixed when the event is raised.
            AdMob.OnRewardedVideoShown += currentLockItem.Unlock;
        }
        else if (currentLockItem.typeLock == TypeOfLock.Shop)
        {
            currentLockItemPriceLabel.text = currentLockItem.price.ToString();
            buyPriceLabel.text = "-" + currentLockItem.price.ToString();
        }

        // Uses itemIndex - 1 because indices start at 2.
        multiplierLabel.text = itemsRewardMultiplier[item.itemIndex - 1].ToString();
        multiplierLabel.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clear the current choosen lock item
    /// </summary>
    public void ClearLockItem()
    {
        if (currentLockItem != null)
        {
            // Removing a handler that was never added, as with shop items, does nothing.
            AdMob.OnRewardedVideoShown -= currentLockItem.Unlock;

            currentLockItem = null;
        }
    }

    /// <summary>
    /// Saves selected time based item in memory
    /// </summary>
    /// <param name="item"></param>
    public void SetTimeBasedItem(TimeBasedItem item)
    {
        currentTimeBasedItem = item;
        // ClearTimeBasedItem removes this handler again, so the item only reacts to the next
        // video.
        AdMob.OnRewardedVideoShown += currentTimeBasedItem.OnVideoShown;
    }

    /// <summary>
    /// Clear the current choosen time based item
    /// </summary>
    void ClearTimeBasedItem()
    {
        if (currentTimeBasedItem != null)
        {
            AdMob.OnRewardedVideoShown  -= currentTimeBasedItem.OnVideoShown;

            currentTimeBasedItem = null;
        }
    }

    /// <summary>
    /// Show the Reward Video
    /// </summary>
    public void ShowVideoBanner()
    {
        // Without AdMob nothing is shown and neither video event fires, so the open dialogs stay
        // open.
        if (AdMob.Instance)
        {
            AdMob.Instance.ShowVideoBanner();
            return;
        }

        Debug.Log("Video Show");
    }

    /// <summary>
    /// Check if we should add ShopRewardVideo increase
    /// </summary>
    void CheckForVideoRewardIncrease()
    {
        int tempValue = 0;
        int roundAmount = 100;

        // Each available shop item adds a quarter of the base, rounded down to 100, or to 10 if
        // the base is below 100. For example, 1850 gives 462, which becomes 400, and 90 gives 22,
        // which becomes 20.
        if(startVideoRewardAmount < roundAmount)
        {
            roundAmount /= 10;
        }

        foreach (LockItem item in shopItems)
        {
            if (item.available == true)
            {
                tempValue += (startVideoRewardAmount / 4) / roundAmount * roundAmount;//add a 1/4 for each ShopBuy reward and round to the 100s
            }
        }

        videoRewardAmount = startVideoRewardAmount + tempValue;

        UpdateRewardLabel();
    }

    /// <summary>
    /// Update the reward label on the RewardedVideoController prefab with corresponding value
    /// </summary>
    /// <param name="value"></param>
    void UpdateRewardLabel(int value = -1)
    {
        // -1 means "show videoRewardAmount", so -1 itself can never be shown.
        if (value == -1)
            rewardAmountLabel.text = "+" + videoRewardAmount;
        else
            rewardAmountLabel.text = "+" + value;
    }

    /// <summary>
    /// Update the UI
    /// </summary>
    /// <param name="typeLock"></param>
    /// <param name="flag"></param>
    public void UpdateLockUI(TypeOfLock typeLock, bool flag)
    {
        if (typeLock == TypeOfLock.Simple)
        {
            simpleLockUI.SetActive(!flag);
        }
        else if (typeLock == TypeOfLock.Shop)
        {
            shopLockUI.SetActive(!flag);
        }
    }

    /// <summary>
    /// Close the UI for corresponding LockItem
    /// </summary>
    /// <param name="typeLock"></param>
    public void CloseLockUI(TypeOfLock typeLock)
    {
        if (typeLock == TypeOfLock.Simple)
        {
            simpleLockUI.SetActive(false);
        }
        else if (typeLock == TypeOfLock.Shop)
        {
            shopLockUI.SetActive(false);
        }

        multiplierLabel.transform.parent.gameObject.SetActive(false);
    }

    public void ShowSimpleLockDialog()
    {
        simpleLockDialogUI.SetActive(true);
    }

    /// <summary>
    /// Close simple lock dialog
    /// </summary>
    public void CloseSimpleLockDialog()
    {
        simpleLockDialogUI.SetActive(false);

        if (currentLockItem != null)
        {
            if (currentLockItem.useGlobalLock == false)
                ClearLockItem();
        }
    }

    /// <summary>
    /// Pressed yes on the SimpleLockDialog
    /// </summary>
    public void SimpleLockDialogYes()
    {
        ClearTimeBasedItem();
        ShowVideoBanner();
    }

    /// <summary>
    /// Shows the shop dialog
    /// </summary>
    public void ShowShopLockDialog()
    {
        shopLockDialogUI.SetActive(true);
    }

    /// <summary>
    /// Close the shop dialog
    /// </summary>
    public void CloseShopLockDialog()
    {
        shopLockDialogUI.SetActive(false);
    }

    /// <summary>
    /// Called when shop dialog yes button is pressed
    /// </summary>
    public void ShopLockDialogYes()
    {
        // currentLockItem must already be set through SetLockItem. CanBuy only compares, and this
        // method subtracts nothing itself.
        if (CanBuy(currentLockItem.price))
        {
            CloseShopLockDialog();

            currentLockItem.Buy();
            UpdateCurrencyUI();

            // Recomputed after Buy, so the bonus matches the item states after the purchase.
            CheckForVideoRewardIncrease();

            PlaySound(successSound);
        }
        else
        {
            PlaySound(denySound);
        }
    }

    public void ShowRewardDialog(TypeOfReward rewardType)
    {
        currentRewardType = rewardType;

        if (rewardType == TypeOfReward.Free)
        {
            UpdateRewardLabel(freeRewardAmount);
        }
        else if (rewardType == TypeOfReward.Video)
        {
            UpdateRewardLabel(videoRewardAmount);
        }

        rewardDialogUI.SetActive(true);
    }

    /// <summary>
    /// Close the reward dialog and clear the current item (if there is one)
    /// </summary>
    public void CloseRewardDialog()
    {
        ClearTimeBasedItem();
        rewardDialogUI.SetActive(false);
    }

    /// <summary>
    /// Called when press yes inside reward dialog
    /// </summary>
    public void RewardDialogYes()
    {
        // Cleared first, so a video watched for coins does not also unlock the selected simple
        // item.
        ClearLockItem();

        if (currentRewardType == TypeOfReward.Video)
        {
            ShowVideoBanner();
        }
        else if (currentRewardType == TypeOfReward.Free)
        {
            // Needs a time based item set through SetTimeBasedItem. The free reward calls
            // OnVideoShown directly. It must run before CloseRewardDialog, which clears the item.
            currentTimeBasedItem.OnVideoShown();
            CloseRewardDialog();
            PlaySuccess();
        }
    }

    /// <summary>
    /// Play a sound
    /// </summary>
    /// <param name="clip">The AudioClip</param>
    public void PlaySound(AudioClip clip)
    {
        aSource.PlayOneShot(clip);
    }

    void PlayDeny()
    {
        PlaySound(denySound);
    }

    void PlaySuccess()
    {
        PlaySound(successSound);
    }

    /// <summary>
    /// Scratch values shared by every SecondsToTime call.
    /// </summary>
    private static int secs;
    private static int mins;
    private static int hours;
    private static string result = string.Empty;

    /// <summary>
    ///  Function for converting seconds into minutes:seconds.
    /// </summary>
    /// <returns>A string representing time in format xm:xs</returns>
    public static string SecondsToTime(float seconds)
    {
        // Fractions are dropped. For example, 3725 gives "1h:02m", 125.7 gives "2m:05s", and
        // exactly 3600 gives "60m:00s".
        if (seconds > 3600)
        {
            hours = (int)seconds / 3600;
            mins = (int)seconds / 60 - hours * 60;
            result = string.Format("{0:0}h:{1:00}m", hours, mins);
        }
        else
        {
            secs = (int)seconds % 60;
            mins = (int)seconds / 60;
            result = string.Format("{0:0}m:{1:00}s", mins, secs);
        }

        return result;
    }

    /// <summary>
    /// Add (or substract) currency when purchase (or when get a video reward)
    /// </summary>
    public int AddCurrency(int value, int itemIndex = -1)
    {
        // An itemIndex of -1, or one past the end of the array, adds the raw value. Otherwise the
        // value is scaled and truncated, so 30 at index 1 adds 37.
        if (itemIndex != -1 && itemIndex < itemsRewardMultiplier.Length)
        {
            currency += (int)(value * itemsRewardMultiplier[itemIndex]);
        }
        else
            currency += value;

        SaveCurrency();
        UpdateCurrencyUI();

        if (itemIndex != -1 && itemIndex < itemsRewardMultiplier.Length)
            return (int)(value * itemsRewardMultiplier[itemIndex]);
        else
        {
            Debug.Log(currency);
            return value;
        }
    }

    public int GetItemRewardMultiplierByIndex(int itemIndex)
    {
        // The cast truncates, so 1.25 returns 1.
        return (int)itemsRewardMultiplier[itemIndex];
    }

    /// <summary>
    /// Return true if the player currency is equal or higher than the value passed
    /// </summary>
    /// <param name="price">The value price</param>
    /// <returns></returns>
    public bool CanBuy(int price)
    {
        // An equal balance is enough.
        if (currency >= price)
            return true;

        return false;
    }


    /// <summary>
    /// Updates the currency UI
    /// </summary>
    public void UpdateCurrencyUI()
    {
        currencyLabel.text = currency.ToString();
    }

    /// <summary>
    /// Saves the current balance in player prefs
    /// </summary>
    public void SaveCurrency()
    {
        PlayerPrefs.SetInt("shopcurrency", currency);
    }
}
