// Stand-in for the AdMob plugin: not the plugin and no network. A rewarded video is "shown" at
// once when one is ready, as if the viewer watched it to the end, and "not shown" otherwise.
using System;
using UnityEngine;

public class AdMob : MonoBehaviour {
    public static AdMob Instance;
    public static event Action OnRewardedVideoShown;
    public static event Action OnRewardedVideoNotShown;

    public bool useRewardBasedVideo = true;
    // Whether a rewarded video is loaded; the host or a test sets it false to see one fail.
    public bool videoReady = true;

    void Awake()
    {
        Instance = this;
    }

    public void ShowVideoBanner()
    {
        if (videoReady)
            OnRewardedVideoShown?.Invoke();
        else
            OnRewardedVideoNotShown?.Invoke();
    }
}
