/*
 * Drives the main menu. Play opens the load-or-new canvas, and the other buttons send the store
 * page, share text or community links out of the app. Two toggles switch colour correction and
 * soft shadows and label their buttons ON or OFF. Ads and analytics start once per process: the
 * first Start opens a session and shows an interstitial, and later visits only show a banner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public ColorCorrectionLookup CCL;
    public Text CCLButtonText;
    public Light Light;
    public Text ShadowButtonText;
    public GameObject LoadingPanel;
    public GameObject LoadOrNewCanvas;

    public bool CCLEnabled = true;
    public bool ShadowEnabled = true;

    /// <summary>
    /// Static, so it outlives scene reloads; that is what limits the interstitial to the first menu
    /// visit.
    /// </summary>
    private static bool _adsAndAnalyticsInited;
	
	void Start()
	{
		if (!_adsAndAnalyticsInited)
		{
			Analytics.StartSession();
			Ads.InitAds();
			Ads.ShowInterstitial();
			_adsAndAnalyticsInited = true;
		} else
		{
			Ads.ShowBanner();
		}
	}

    public void OnPlayClicked()
    {
        Analytics.LogEvent("play clicked from menu");
        LoadOrNewCanvas.SetActive(true);
    }
		
	private IEnumerator LoadSceneCo()
	{
		yield return new WaitForEndOfFrame();
		SceneManager.LoadScene(Consts.GameLevelName);
		SceneManager.LoadScene(Consts.BigMapName, LoadSceneMode.Additive);
	}

    public void OnShareClicked()
    {
		new NativeShare().SetText(StoreUrl).Share();
    }

    public void OnRateClicked()
    {
		Application.OpenURL(StoreUrl);
    }

	public void OnVkClicked()
	{
		Application.OpenURL(Consts.VkGroupUrl);
	}

	public void OnYoutubeClicked()
	{
		Application.OpenURL(Consts.YoutubeChannelUrl);
	}

	public void OnTwitterClicked()
	{
		Application.OpenURL(Consts.TwitterUrl);
	}

	/// <summary>
	/// The store page, as SocialButtons.OnRateClicked opens it.
	/// </summary>
	private static string StoreUrl
	{
		// Built from the application identifier, so share and rate both point at this app's own
		// store entry.
		get { return "market://details?id=" + Application.identifier; }
	}

    public void OnTestButtonClicked()
    {
        CCLEnabled = !CCLEnabled;
        CCLButtonText.text = CCLEnabled ? "ON" : "OFF";
        CCL.enabled = CCLEnabled;
    }

    public void OnShadowButtonClicked()
    {
        ShadowEnabled = !ShadowEnabled;
        Light.shadows = ShadowEnabled ? LightShadows.Soft : LightShadows.None;
        ShadowButtonText.text = ShadowEnabled ? "ON" : "OFF";
    }
}
