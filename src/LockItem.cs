using UnityEngine;

public enum TypeOfLock { Simple, Shop }

/// <summary>
/// An item that stays locked until a rewarded video is watched (Simple) or it is bought with coins
/// (Shop). The unlock is saved under the item's index.
/// </summary>
public class LockItem : MonoBehaviour {
    public TypeOfLock typeLock;
    public int price;
    public bool useGlobalLock;
    // Set by RewardedVideoController.
    public int itemIndex;
    public bool available;

    public void InitLockItem()
    {
        available = PlayerPrefs.GetInt("lockitem" + itemIndex, 0) == 1;
    }

    void OnEnable()
    {
        RewardedVideoController.Instance.UpdateLockUI(typeLock, available);
    }

    void OnDisable()
    {
        RewardedVideoController.Instance.CloseLockUI(typeLock);
    }

    public void Unlock()
    {
        available = true;
        PlayerPrefs.SetInt("lockitem" + itemIndex, 1);
        RewardedVideoController.Instance.UpdateLockUI(typeLock, true);
    }

    public void Buy()
    {
        RewardedVideoController.Instance.AddCurrency(-price);
        Unlock();
    }
}
