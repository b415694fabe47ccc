using Xamarin.Forms;

namespace Math_Keyboard
{
    // View for an ad
    public class AdMobView : View
    {
        /// <summary>
        /// Backing field for AdUnitId; holds whatever value was assigned.
        /// </summary>
        string adUnitId;   // AdMob ad unit ID for your app.

        public string AdUnitId
        {
            get { return adUnitId; }
            set { adUnitId = value; }
        }
    }
}
