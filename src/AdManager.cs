using GoogleMobileAds.Api;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    [Header("Vungle")]
    public string VUNGLE_ANDROID_ID = "YOUR_VUNGLE_ANDROID_APP_ID";
    public string VUNGLE_IOS_ID = "YOUR_VUNGLE_IOS_APP_ID";

    [Header("Ad Mob")]
    public string ADMOB_IOS_BANNER_ID = "YOUR_ADMOB_IOS_BANNER_ID";
    public string ADMOB_ANDROID_BANNER_ID = "YOUR_ADMOB_ANDROID_BANNER_ID";
    public string ADMOB_IOS_INTERSTITIAL_ID = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";
    public string ADMOB_ANDROID_INTERSTITIAL_ID = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";

    private BannerView bannerView;
    private InterstitialAd interstitial;
    [HideInInspector]
    public bool showAds;
    private static AdManager instance;
    public static AdManager Instance { get{ return instance; } }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    public void InitAds()
    {
        showAds = PlayerPrefs.GetInt("ShowAds", 1) == 1 ? true : false;
        if (showAds)
        {
            Vungle.init(VUNGLE_ANDROID_ID, VUNGLE_IOS_ID, "");
            RequestBanner();
            RequestInterstitial();
        }
    }

    public void RequestBanner()
    {

        showAds = PlayerPrefs.GetInt("ShowAds", 1) == 1 ? true : false;
        if (!showAds)
        {
            return;
        }
       
        #if UNITY_ANDROID
            string adUnitId = ADMOB_ANDROID_BANNER_ID;
        #elif UNITY_IPHONE
            string adUnitId = ADMOB_IOS_BANNER_ID;
        #else
            string adUnitId = "unexpected_platform";
        #endif

        if (this.bannerView != null)
        {
            this.bannerView.Destroy();
        }
        this.bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        this.bannerView.LoadAd(request);
    }

    public void RequestInterstitial()
    {

        showAds = PlayerPrefs.GetInt("ShowAds", 1) == 1 ? true : false;
        if (!showAds)
        {
            return;
        }

#if UNITY_ANDROID
            string adUnitId = ADMOB_ANDROID_INTERSTITIAL_ID;
#elif UNITY_IPHONE
            string adUnitId = ADMOB_IOS_INTERSTITIAL_ID;
#else
            string adUnitId = "unexpected_platform";
#endif

        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }
        this.interstitial = new InterstitialAd(adUnitId);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);
    }

    public void ShowInterstitial()
    {
        showAds = PlayerPrefs.GetInt("ShowAds", 1) == 1 ? true : false;
        if (!showAds)
        {
            return;
        }

        if (this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }
    }

    void OnApplicationQuit()
    {
        if(interstitial!= null)
            interstitial.Destroy();
        if(bannerView != null)
            bannerView.Destroy();
    }
}
