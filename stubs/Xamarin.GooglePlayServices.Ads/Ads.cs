// Stand-in for Xamarin.GooglePlayServices.Ads: banner sizes, the ad view and requests; no ad is shown.
using Android.Content;

namespace Android.Gms.Ads
{
    public sealed class AdSize : Java.Lang.Object
    {
        AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }

        /// <summary>An anchored banner as wide as asked, 50 to 90 dp high in proportion to a 320 × 50 banner.</summary>
        public static AdSize GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Context context, int width) =>
            new(width, System.Math.Clamp(width * 50 / 320, 50, 90));
    }

    public sealed class AdRequest : Java.Lang.Object
    {
        public sealed class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new();
        }
    }

    public sealed class AdView : Views.View
    {
        public AdView(Context context) : base(context) { }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }

        /// <summary>No ad network is reached: nothing is shown.</summary>
        public void LoadAd(AdRequest request) { }
    }
}
