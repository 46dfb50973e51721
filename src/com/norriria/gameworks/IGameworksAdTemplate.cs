/*
 * Declares the contract an ad backend implements: initialization, a banner listener and layout,
 * loading banners, interstitials and rewarded ads, and showing rewards with separate success and
 * failure callbacks.
 */
using UnityEngine;

namespace com.norriria.gameworks
{
    public interface IGameworksAdTemplate
    {
        void Init();

        void SetBannerListener(IGameworksAdBannerListener adBannerListener);
        void SetBannerLayout(GameworksAdBannerGravity gravity, int width, int height);

        void RequestBanner();

        void RequestInterstitial();

        void RequestReward();

        bool IsVideoAdAvaliable();

        void ShowRewardAd(System.Action successCallback, System.Action failCallback);

        void ShowBanner();

        void HideBanner();
    }
}
