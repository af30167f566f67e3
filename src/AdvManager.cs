/*
 * Wraps the Heyzap SDK for a bottom banner, interstitials and rewarded ads. Start sets up the SDK
 * and listeners, fetches a rewarded ad, shows the banner and opens a 25-second cooldown. Each
 * interstitial shown and each rewarded ad completed restarts that cooldown at 45 seconds through
 * waitForNextAdTime. A completed rewarded ad runs the stored one-shot adSuccess callback and then
 * fetches the next ad.
 */
using System;
using Heyzap;
using UnityEngine;

public class AdvManager : MonoBehaviour
{
    [HideInInspector]
    public static AdvManager instance;
    bool isReadyToShowAd;

    Action adSuccess;

    /// <summary>
    /// Kept in PlayerPrefs with a default of 0, so the consent call in Start happens only once
    /// until prefs are cleared.
    /// </summary>
    int GDPR_DONE
    {
        get
        {
           return PlayerPrefs.GetInt("GDPR_DONE",0);
        }

        set
        {
            PlayerPrefs.SetInt("GDPR_DONE",value);
        }
    }
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID",HeyzapAds.FLAG_NO_OPTIONS);
        HZIncentivizedAd.AdDisplayListener incentivizedAdListener = delegate (string adState, string adTag)
        {
            // Only the completion state grants the reward, and other states are ignored.
            if (adState.Equals("incentivized_result_complete"))
            {
                onIncentivizedAdSuccess();
            }
        };
        HZInterstitialAd.AdDisplayListener listener = delegate(string adState, string adTag)
        {
        };
        HZInterstitialAd.SetDisplayListener(listener);
        HZIncentivizedAd.SetDisplayListener(incentivizedAdListener);

        fetchIncentivizedAd();
        
       HZBannerAd.ShowWithOptions(new HZBannerShowOptions
       {
            
            Position = "bottom"

        });

        if (GDPR_DONE == 0)
        {
            GDPR_DONE = 1;
            HeyzapAds.SetGdprConsent(true);
        }
        
        waitForNextAdTime(25);
    }
    public void waitForNextAdTime(int delayTime)
    {
        isReadyToShowAd = false;

        // Cancelling first keeps one pending timer, so a new delay replaces an earlier one instead
        // of racing it. The string must match the method name for Invoke to find it.
        CancelInvoke( "setAdReadyToShow");
        Invoke( "setAdReadyToShow", delayTime);
        
    }
    
    private void setAdReadyToShow()
    {
        isReadyToShowAd = true;
    }

    int adDelay = 45;

    public void showAd()
    {
        if (isReadyToShowAd && isInterstitialAdAvailable())
        {
            HZInterstitialAd.Show();
            waitForNextAdTime(adDelay);
        }
    }

    public bool canShowAd()
    {
        return isReadyToShowAd && isInterstitialAdAvailable();
    }
    public void showIncentivizedAd()
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
        }
    }    
    public void fetchIncentivizedAd()
    {
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }
    }

    public bool isIncentivizedAvailable()
    {
        return HZIncentivizedAd.IsAvailable();
    } 
    
    public bool isInterstitialAdAvailable()
    {
        return HZInterstitialAd.IsAvailable();
    }

    public void onIncentivizedAdSuccess()
    {
        waitForNextAdTime(adDelay);

        // The callback is cleared after one run, so one completed ad grants one reward.
        if (adSuccess !=null)
        {
            adSuccess.Invoke();
            adSuccess = null;
        }
        
        HZIncentivizedAd.Fetch();
    }

    public void ShowIncentivizedAdForSecondChance()
    {
        // The callback is set before the ad is shown. If no rewarded ad is available, nothing is
        // shown and the callback waits for a later completion.
        adSuccess = delegate
        {
            UIController.instance.secondChanceUsed();
        };
        showIncentivizedAd();
    }
}
