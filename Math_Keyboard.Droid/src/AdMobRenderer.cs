/*
 * Shows the shared AdMobView on Android as an adaptive anchored banner AdView, built on first
 * attach. The banner height is copied back to the Forms element so layout reserves space for it.
 */
using Android.Content;
using Android.Gms.Ads;
using Math_Keyboard.Droid;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Math_Keyboard.AdMobView), typeof(AdMobRenderer))]

namespace Math_Keyboard.Droid
{
    public class AdMobRenderer : ViewRenderer<AdMobView, Android.Views.View>
    {
        public AdMobRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobView> eventArgs)
        {
            base.OnElementChanged(eventArgs);

            // Building only while Control is null keeps later element changes from creating and
            // loading a second banner.
            if (Control == null)
            {
                // Pixel width is converted to density-independent units, e.g. 1080 px at density
                // 2.75 gives 392.
                var adSize = AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Context, (int)(DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density));

                var adView = new AdView(Context)
                {
                    AdSize = adSize,
                    AdUnitId = Element.AdUnitId
                };

                adView.LoadAd(new AdRequest.Builder().Build());

                // Without this the Forms layout would not size the view to the banner's computed
                // height.
                Element.HeightRequest = adSize.Height;
                SetNativeControl(adView);
            }
        }
    }
}
