/*
 * Popup shown when fuel runs out. Show logs an analytics event and opens the panel. FullRefill
 * fills fuel to the maximum and closes it. WatchVideo plays a rewarded ad only if one is ready,
 * and AdCallback then grants 5 fuel on a finished view, logs the outcome, and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public class NoFuelGUI : MonoBehaviour
{
    public Image noFuelBg;
    public Text noFuelText;
    public Text fuelWaitLabel;

    string zone = "rewardedVideoZone";

    public void FullRefill()
    {
        WorldMap.Me.fuelManager.MaxFuel();
        gameObject.SetActive(false);
    }

    public void Show()
    {
        Analytics.CustomEvent("fuelPopupOpened");
        gameObject.SetActive(true);
    }

    public void BuyMore()
    {
        gameObject.SetActive(true);
    }

    public void Cancel()
    {
        AudioManager.Me.Play(AudioClipEnum.UI_CANCEL);
        gameObject.SetActive(false);
    }

    public void WatchVideo()
    {
        // When no ad is ready, nothing is shown and the panel stays open.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log("video ready");

            ShowOptions options = new ShowOptions();
            options.resultCallback = AdCallback;
            Advertisement.Show("rewardedVideo", options);

        }
        else
        {
            Debug.Log("ad not ready");
        }
    }

    void AdCallback(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad Finished. Rewarding player...");
                WorldMap.Me.fuelManager.GainFuel(5);
                Analytics.CustomEvent("adWatched");
                break;
            case ShowResult.Skipped:
                Analytics.CustomEvent("adFailed");
                Debug.Log("Ad Skipped");
                break;
            case ShowResult.Failed:
                Analytics.CustomEvent("adFailed");
                Debug.Log("Ad failed");
                break;
            default:
                Debug.Log("other error " + result);
                break;
        }
        // The panel closes on every outcome, including skips and failures.
        gameObject.SetActive(false);
    }


}
