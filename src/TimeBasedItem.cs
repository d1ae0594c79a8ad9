using UnityEngine;

public enum TypeOfReward { Free, Video }

/// <summary>
/// A gift button: a tap opens the reward dialog, and the reward of its type is given when the
/// dialog is accepted (free) or the video is shown.
/// </summary>
public class TimeBasedItem : MonoBehaviour {
    public TypeOfReward rewardType;

    // Sent by NGUI when the object is tapped.
    void OnClick()
    {
        RewardedVideoController.Instance.SetTimeBasedItem(this);
        RewardedVideoController.Instance.ShowRewardDialog(rewardType);
    }

    public void OnVideoShown()
    {
        if (rewardType == TypeOfReward.Free)
            RewardedVideoController.Instance.FreeReward();
        else
            RewardedVideoController.Instance.VideoReward();
    }
}
