/*
 * Chooses, for each ad slot, between an AdMob interstitial and an image ad downloaded from the
 * game server, prepares it ahead of time and shows it later. RequestInterstitial makes the choice
 * and either starts the interstitial loading or starts loadLocalAd, which turns the downloaded
 * texture into local_ad_sprite. ShowAd, run as a coroutine, shows whichever kind ad_type names.
 * Closing an interstitial destroys it and calls RequestInterstitial again, so the next ad is
 * already loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Networking;

public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    public InterstitialAd interstitial;

    string local_ad, ad_type = "google";
    Sprite local_ad_sprite;
    public int active_local_ad_id;

    private UnityWebRequest www;
    Texture2D texture;

    void Start()
    {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        MobileAds.Initialize("YOUR_ADMOB_APP_ID");
    }

    public void RequestInterstitial()
    {
        // google_ads acts as a percentage: Random.Range(0, 100) returns 0 to 99, so a value of 30
        // picks AdMob on 31 of 100 rolls, and with no active_ads list AdMob is always used.
        if(DataManager.instance.google_ads >= Random.Range(0, 100) || DataManager.instance.active_ads == null)
        {
            ad_type = "google";
            string adUnitId = "ca-app-pub-3940256099942544/4411468910";
            adUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

            interstitial = new InterstitialAd(adUnitId);

            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);

            interstitial.OnAdClosed += HandleOnAdClosed;
        }
        else
        {
            ad_type = "local";
            // Flooring a float drawn from 0 to Length - 0.1 gives an index from 0 to Length - 1;
            // with three ads the draw lies in 0 to 2.9 and floors to 0, 1 or 2.
            active_local_ad_id = Mathf.FloorToInt(Random.Range(0, DataManager.instance.active_ads.Length - 0.1f));
            local_ad = DataManager.instance.active_ads[active_local_ad_id];
            StartCoroutine(loadLocalAd());
        }
    }

    IEnumerator loadLocalAd()
    {
        string UITextureUri = DataManager.instance.ServerURL + "ads/" + local_ad;
        Debug.Log(local_ad);
        // The previous sprite and its texture are destroyed before the new download, so repeated
        // requests do not pile up textures in memory.
        if (local_ad_sprite != null)
        {
            Destroy(local_ad_sprite.texture);
            Destroy(local_ad_sprite);
            local_ad_sprite = null;
        }
        www = UnityWebRequestTexture.GetTexture(UITextureUri);
        yield return www.SendWebRequest();

        // On a failed download no sprite is built, so local_ad_sprite stays null and no local ad shows.
        if (string.IsNullOrEmpty(www.error))
        {
            texture = DownloadHandlerTexture.GetContent(www);
            createLocalAdTexture();
        }
        www.Dispose();
    }

    public void createLocalAdTexture()
    {
        local_ad_sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        Debug.Log("Local Ad Loaded");
    }

    public IEnumerator ShowAd()
    {
        yield return new WaitForSeconds(2f);

        // After the two-second delay an ad appears only when lives_used is even, for example 0, 2
        // or 4; otherwise the prepared ad stays loaded for a later call.
        if (GameManager.instance.lives_used % 2 == 0)
        {
            if (ad_type == "google")
            {
                interstitial.Show();

            }
            else if (local_ad_sprite != null)
            {
                ShowLocalAd();
            }
        }
    }

    void ShowLocalAd()
    {
        GameManager.instance.local_ad.SetActive(true);
        GameManager.instance.local_ad_image.sprite = local_ad_sprite;
        GameManager.instance.local_ad_image.preserveAspect = true;
        // Besides showing the image panel, this sets GameManager's game_help_showing flag.
        GameManager.instance.game_help_showing = true;
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        // The closed interstitial is destroyed before a new choice is made, so a fresh ad is
        // picked and loaded for the next ShowAd.
        interstitial.Destroy();
        RequestInterstitial();
    }
}
