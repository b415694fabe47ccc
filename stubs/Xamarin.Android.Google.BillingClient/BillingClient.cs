// Stand-in for Xamarin.Android.Google.BillingClient: a store that answers unpaid. No product is for
// sale, and no purchase is held unless a test's own call puts one in Held.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.BillingClient.Api
{
    public enum BillingResponseCode { Ok = 0, ItemUnavailable = 4 }

    public enum PurchaseState { UnspecifiedState = 0, Purchased = 1, Pending = 2 }

    public sealed class BillingResult : Java.Lang.Object
    {
        internal BillingResult(BillingResponseCode responseCode, string debugMessage = "") { ResponseCode = responseCode; DebugMessage = debugMessage; }
        public BillingResponseCode ResponseCode { get; }
        public string DebugMessage { get; }
    }

    public interface IPurchasesUpdatedListener
    {
        void OnPurchasesUpdated(BillingResult p0, IList<Purchase> p1);
    }

    /// <summary>A purchase as the store reports it: its JSON and the store's signature of it.</summary>
    public sealed class Purchase : Java.Lang.Object
    {
        public Purchase(string jsonPurchaseInfo, string signature)
        {
            OriginalJson = jsonPurchaseInfo;
            Signature = signature;
            var json = JsonDocument.Parse(jsonPurchaseInfo).RootElement;
            Products = json.GetProperty("productIds").EnumerateArray().Select(id => id.GetString()).ToList();
            PurchaseToken = json.GetProperty("purchaseToken").GetString();
            PurchaseState = json.GetProperty("purchaseState").GetInt32() == 4 ? PurchaseState.Pending : PurchaseState.Purchased;
            IsAcknowledged = json.TryGetProperty("acknowledged", out var acknowledged) && acknowledged.GetBoolean();
        }

        public string OriginalJson { get; }
        public string Signature { get; }
        public IList<string> Products { get; }
        public string PurchaseToken { get; }
        public PurchaseState PurchaseState { get; }
        public bool IsAcknowledged { get; internal set; }
    }

    public sealed class ProductDetails : Java.Lang.Object { }

    public sealed class QueryPurchasesResult
    {
        internal QueryPurchasesResult(BillingResult result, IList<Purchase> purchases) { Result = result; Purchases = purchases; }
        public BillingResult Result { get; }
        public IList<Purchase> Purchases { get; }
    }

    public sealed class QueryProductDetailsResult
    {
        internal QueryProductDetailsResult(BillingResult result, IList<ProductDetails> productDetails) { Result = result; ProductDetails = productDetails; }
        public BillingResult Result { get; }
        public IList<ProductDetails> ProductDetails { get; }
    }

    // The parameter classes are their own builders.
    public sealed class AcknowledgePurchaseParams : Java.Lang.Object
    {
        internal string PurchaseToken;
        public static AcknowledgePurchaseParams NewBuilder() => new();
        public AcknowledgePurchaseParams SetPurchaseToken(string purchaseToken) { PurchaseToken = purchaseToken; return this; }
        public AcknowledgePurchaseParams Build() => this;
    }

    public sealed class QueryPurchasesParams : Java.Lang.Object
    {
        internal string ProductType;
        public static QueryPurchasesParams NewBuilder() => new();
        public QueryPurchasesParams SetProductType(string productType) { ProductType = productType; return this; }
        public QueryPurchasesParams Build() => this;
    }

    public sealed class QueryProductDetailsParams : Java.Lang.Object
    {
        internal IList<Product> Products;
        public static QueryProductDetailsParams NewBuilder() => new();
        public QueryProductDetailsParams SetProductList(IList<Product> productList) { Products = productList; return this; }
        public QueryProductDetailsParams Build() => this;

        public sealed class Product : Java.Lang.Object
        {
            internal string ProductId;
            public static Product NewBuilder() => new();
            /// <summary>
            /// The type is dropped here, while the real builder keeps it and its Build fails when
            /// none is set.
            /// </summary>
            public Product SetProductType(string productType) => this;
            public Product SetProductId(string productId) { ProductId = productId; return this; }
            public Product Build() => this;
        }
    }

    public sealed class BillingFlowParams : Java.Lang.Object
    {
        public static BillingFlowParams NewBuilder() => new();
        /// <summary>
        /// The list is dropped, so nothing of the chosen product reaches LaunchBillingFlow in this
        /// stub.
        /// </summary>
        public BillingFlowParams SetProductDetailsParamsList(IList<ProductDetailsParams> list) => this;
        public BillingFlowParams Build() => this;

        public sealed class ProductDetailsParams : Java.Lang.Object
        {
            public static ProductDetailsParams NewBuilder() => new();
            public ProductDetailsParams SetProductDetails(ProductDetails productDetails) => this;
            public ProductDetailsParams Build() => this;
        }
    }

    public sealed class BillingClient : Java.Lang.Object
    {
        /// <summary>The purchases the store holds for this user: none, unless a test puts one here.</summary>
        public static List<Purchase> Held { get; } = new();

        BillingClient() { }

        public static class ProductType
        {
            public const string Inapp = "inapp";
        }

        public static BillingClient NewBuilder(Context context) => new();
        public BillingClient EnablePendingPurchases() => this;
        /// <summary>
        /// The listener is dropped, so OnPurchasesUpdated is never called here, unlike the real
        /// client, which reports each purchase flow to it.
        /// </summary>
        public BillingClient SetListener(IPurchasesUpdatedListener listener) => this;
        public BillingClient Build() => this;

        /// <summary>
        /// Connects at once with Ok, with no store service to reach.
        /// </summary>
        public Task<BillingResult> StartConnectionAsync() => Task.FromResult(new BillingResult(BillingResponseCode.Ok));
        public void EndConnection() { }

        public Task<QueryPurchasesResult> QueryPurchasesAsync(QueryPurchasesParams purchasesParams) => Task.FromResult(new QueryPurchasesResult(
            new BillingResult(BillingResponseCode.Ok), purchasesParams.ProductType == ProductType.Inapp ? Held.ToList() : new List<Purchase>()));

        public Task<BillingResult> AcknowledgePurchaseAsync(AcknowledgePurchaseParams acknowledgeParams)
        {
            Held.Where(purchase => purchase.PurchaseToken == acknowledgeParams.PurchaseToken).ToList().ForEach(purchase => purchase.IsAcknowledged = true);
            return Task.FromResult(new BillingResult(BillingResponseCode.Ok));
        }

        public Task<QueryProductDetailsResult> QueryProductDetailsAsync(QueryProductDetailsParams detailsParams) => Task.FromResult(new QueryProductDetailsResult(
            new BillingResult(BillingResponseCode.Ok, $"Product {string.Join(", ", detailsParams.Products.Select(p => p.ProductId))} is not available."),
            new List<ProductDetails>()));

        /// <summary>
        /// No purchase screen opens and the listener hears nothing; the answer is always
        /// ItemUnavailable.
        /// </summary>
        public BillingResult LaunchBillingFlow(Activity activity, BillingFlowParams flowParams) =>
            new(BillingResponseCode.ItemUnavailable, "No product is for sale.");
    }
}
