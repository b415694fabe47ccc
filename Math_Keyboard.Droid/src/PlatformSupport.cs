/*
 * Implements IPlatformSupport on Android and registers it with the Xamarin.Forms
 * DependencyService. Obsolete properties forward to static keyboard settings held by
 * MathImeService, so reads and writes here share state with the input method service. Other
 * members call Android system services to check, enable or pick the keyboard. Purchasing queries
 * the in-app product through MathImeService.Billing and then launches the billing flow, returning
 * a message string rather than throwing.
 */
using Android.Content;
using Android.Views.InputMethods;
using Android.Widget;
using Xamarin.Essentials;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Math_Keyboard.Public;
using Android.BillingClient.Api;

[assembly: Xamarin.Forms.Dependency(typeof(Math_Keyboard.Droid.PlatformSupport))]

namespace Math_Keyboard.Droid {
    public class PlatformSupport : IPlatformSupport {
        /// <summary>
        /// Captured once when the instance is created, so later calls use this activity even if the
        /// current activity changes.
        /// </summary>
        readonly MainActivity mainActivity = (MainActivity)Platform.CurrentActivity;

        [System.Obsolete] public ObservableCollection<Keyname> UserKeynames => MathImeService.UserKeynames;

        [System.Obsolete] public Dictionary<string, string> AdditionalCharacters => MathImeService.AdditionalCharacters;

        [System.Obsolete] public string ExponentPrefix
        {
            get => MathImeService.ExponentPrefix;
            set { MathImeService.ExponentPrefix = value; }
        }

        [System.Obsolete] public int UserKeyWidth
        {
            get => MathImeService.UserKeyWidth;
            set { MathImeService.UserKeyWidth = value; }
        }

        /// <summary>
        /// True when any enabled input method belongs to this app's package; being enabled does not
        /// mean it is selected.
        /// </summary>
        public bool IsEnabled => ((InputMethodManager)Platform.AppContext.GetSystemService(Context.InputMethodService)).EnabledInputMethodList.Any(ime => ime.PackageName == Platform.AppContext.PackageName);

        public void ToastText(string message) => Toast.MakeText(Platform.AppContext, message, ToastLength.Short).Show();

        /// <summary>
        /// Opens the system input method settings screen with request code 0.
        /// </summary>
        public void EnableInputMethod() => mainActivity.StartActivityForResult(new Android.Content.Intent("android.settings.INPUT_METHOD_SETTINGS"), 0);

        public void SelectInputMethod() => ((InputMethodManager)Platform.AppContext.GetSystemService(Context.InputMethodService)).ShowInputMethodPicker();

        [System.Obsolete]
        public async Task<string> LaunchBillingFlowAsync() {
            // Without a billing client nothing can be queried, so a user-facing message is
            // returned instead.
            if (MathImeService.Billing == null)
                return "Please enable and select Math Keyboard first.";
            var productDetailsResult = await MathImeService.Billing.QueryProductDetailsAsync(QueryProductDetailsParams.NewBuilder()
                .SetProductList(new[] {
                        QueryProductDetailsParams.Product.NewBuilder()
                            .SetProductType(BillingClient.ProductType.Inapp)
                            .SetProductId(MathImeService.ProductId)
                            .Build()
                }).Build());
            // An empty product list yields null here, and the query's debug message is returned in
            // its place.
            var productDetails = productDetailsResult.ProductDetails.LastOrDefault();
            if (productDetails == null)
                return productDetailsResult.Result.DebugMessage;
            // Only the launch result's debug message comes back; the purchase outcome is not
            // reported by this method.
            return MathImeService.Billing.LaunchBillingFlow(mainActivity, BillingFlowParams.NewBuilder()
                .SetProductDetailsParamsList(new[] {
                        BillingFlowParams.ProductDetailsParams.NewBuilder()
                            .SetProductDetails(productDetails)
                            .Build()
                }).Build()).DebugMessage;
        }
    }
}
