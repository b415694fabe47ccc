/*
 * Runs an Android input method that shows a math keyboard whose layouts are cycled by a charset
 * key, with extra symbol layouts unlocked by an in-app purchase. The static constructor loads
 * user-defined key names from a JSON file and saves them on every change. Each time the input view
 * starts, a Keyboard is built from the current layout resource, fixed keys are relabelled, and two
 * working sets are collected: keys whose labels page through the layout's name list, and
 * single-symbol keys or names that Shift rotates. OnKey drives paging, Shift, layout switching and
 * text commits, while purchase checks add or remove the paid layouts in the shared layout table.
 */
using Android.App;
using Android.BillingClient.Api;
using Android.Content;
using Android.InputMethodServices;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Java.Security;
using Java.Security.Spec;
using Math_Keyboard.Public;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Math_Keyboard.Droid
{
    [Service(Name = "com.teldedor.MathImeService", Permission = "android.permission.BIND_INPUT_METHOD", Exported = true)]
    [IntentFilter(new[] { "android.view.InputMethod" })]
    [MetaData("android.view.im", Resource = "@xml/method")]
    [Obsolete]
    internal class MathImeService : InputMethodService, KeyboardView.IOnKeyboardActionListener, IPurchasesUpdatedListener
    {
        // User-editable names for the "User" layout. The static constructor attaches a handler so
        // any change rewrites the backing file.
        internal static readonly ObservableCollection<Keyname> UserKeynames = new ObservableCollection<Keyname>();
        internal static readonly List<Keyname> ExtendedKeynames = new List<Keyname> { };

        // Symbols per layout name. An empty string marks a free layout that is always in
        // keyboardLayouts; a non-empty one marks a purchasable layout that OnPurchasesUpdated adds
        // or removes.
        internal static readonly Dictionary<string, string> AdditionalCharacters =
            JsonSerializer.Deserialize<Dictionary<string, string>>(@"{
  ""Criteri-R"": """",
  ""User"": """",
  ""Alphabets"": """",
  ""General"": """",
  ""Arithmetical"": ""°±·×÷…‾∎∓∝∞∠∤∥∦∶∼≃≅≈≐≑≠≡≤≥≪≫⟂⦜"",
  ""Greek"": """",
  ""Arrows+Brackets"": ""ǀǁ←↑→↓↔↕↖↗↘↙↦⇉⇌⇍⇎⇏⇐⇒⇔⌈⌉⌊⌋⟨⟩"",
  ""Mathematical"": ""ℂℍℕℚℝℤ∀∁∃∄∏∑∗∘√∛∜∴∵≝≟⊕⊖⊗⊙⊛⚬✱⨀⨁⨂⨉"",
  ""Accounting"": ""¢£¤¥‰‱₠₡₣₤₦₨₩€₹₺₿℀¼½¾⅐⅑⅒⅓⅔⅕⅖⅗⅘⅙⅚⅛⅜⅝⅞"",
  ""Calculus"": ""′″‴⁗∂∆∇∫∬∭∮∯∰∱∲∳☐⨌⨑"",
  ""Logical"": ""¬∧∨⊻⊼⊽⋀⋁"",
  ""Set Theory"": ""∅∈∉∋∌∐∩∪≺≻⊀⊁≼≽⋠⋡⊂⊃⊄⊅⊆⊇⊈⊉⊊⊋⊍⊎⊏⊐⊑⊒⋢⋣⋤⋥⊓⊔⋉⋊⋂⋃⨃⨄"",
  ""Multi-line"": ""⌠⎮⌡⎛⎜⎝⎞⎟⎠⎡⎢⎣⎤⎥⎦⎧⎨⎩⎪⎫⎬⎭⎲⎳""
}");

        // Both settings are read from Xamarin.Essentials Preferences on every access, so a change
        // made elsewhere in the app takes effect at the next view start.
        internal static string ExponentPrefix { get => Preferences.Get(nameof(ExponentPrefix), "e"); set => Preferences.Set(nameof(ExponentPrefix), value); }
        internal static int UserKeyWidth { get => Preferences.Get(nameof(UserKeyWidth), 2); set => Preferences.Set(nameof(UserKeyWidth), value); }

        internal static readonly string ProductId = "ixrevik.additional_characters";
        internal static BillingClient? Billing;

        // Moves a legacy UserKeys.json from the Personal folder into AppDataDirectory when the two
        // paths differ. It then loads the names from the file, or seeds three defaults.
        static MathImeService()
        {
            string personalFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "UserKeys.json");
            string backingFile = Path.Combine(FileSystem.AppDataDirectory, "UserKeys.json");
            if (backingFile != personalFile && File.Exists(personalFile))
            {
                File.Copy(personalFile, backingFile, true);
                File.Delete(personalFile);
            }
            if (File.Exists(backingFile))
            {
                // The file has two lines: a JSON array of version and build strings, then the JSON
                // array of names. Only the second line is read.
                foreach (var key in JsonSerializer.Deserialize<Keyname[]>(File.ReadAllLines(backingFile)[1])!) UserKeynames.Add(key);
            }
            else for (var i = 0; i < 3; i++) UserKeynames.Add(new Keyname($"F{i + 1}", $"F{i + 1}("));
            // Every change of any kind rewrites the whole file in the two-line format read above.
            UserKeynames.CollectionChanged += (s, e) => File.WriteAllText(backingFile,
                JsonSerializer.Serialize(new[] { AppInfo.VersionString, AppInfo.BuildString }) + '\n' +
                JsonSerializer.Serialize(UserKeynames));

            // Fills the Greek entry from code points 913–929, 931–937 and 945–969, leaving 930
            // out. A non-empty value also makes Greek count as purchasable in the removal filter
            // of OnPurchasesUpdated.
            AdditionalCharacters["Greek"] = string.Concat(Enumerable.Range(913, 17).Concat(Enumerable.Range(931, 7)).Concat(Enumerable.Range(945, 25)).Select(c => $"{(char)c}"));
        }

        // Layout table used by position through ElementAt. Layout is a function, so the "User"
        // entry reads UserKeyWidth again at each view start; widths other than 1, 3 or 6 fall back
        // to the width-2 resource.
        readonly Dictionary<string, (Func<int> Layout, IEnumerable<Keyname> MoreKeys)> keyboardLayouts = new()
        {
            ["Criteri-R"] = (() => Resource.Xml.keys_layout_14, Keyname.BasicKeynames),
            ["User"] = (() => UserKeyWidth switch { 1 => Resource.Xml.keys_layout_1, 3 => Resource.Xml.keys_layout_3, 6 => Resource.Xml.keys_layout_6, _ => Resource.Xml.keys_layout_2 }, UserKeynames),
            ["Alphabets"] = (() => Resource.Xml.keys_layout_26, Enumerable.Range('A', 26).Concat(Enumerable.Range('a', 26)).Select(c => new Keyname($"{(char)c}", ""))),
            ["General"] = (() => Resource.Xml.keys_layout_25, Enumerable.Range(33, 94).Where(c => !char.IsLetterOrDigit((char)c)).Select(c => new Keyname($"{(char)c}", ""))),
        };
        // Shift groups. A symbol found in one group is replaced by the symbol at the same position
        // in the following group.
        readonly List<string> shiftVariants = new() { "()", "{}", "[]", "⌈⌉", "⌊⌋", "°′″‴⁗" };
        KeyboardView? keyboardView;
        IList<Keyboard.Key>? keyboardKeys, mutableKeys;
        Keyname[]? mutableKeynames;
        object[]? singularKeyObjects;
        int layoutIndex, nameIndex;

        public override async void OnCreate()
        {
            base.OnCreate();
            // The service itself is the purchases listener, so purchase updates arrive in
            // OnPurchasesUpdated. The client is kept static so it can be ended in OnDestroy.
            Billing = BillingClient.NewBuilder(this).EnablePendingPurchases().SetListener(this).Build();
            await Billing.StartConnectionAsync();
        }

        public override View OnCreateInputView()
        {
            base.OnCreateInputView();
            keyboardView = (KeyboardView)LayoutInflater.Inflate(Resource.Layout.keyboard, null)!;
            keyboardView.OnKeyboardActionListener = this;
            return keyboardView;
        }

        public override void OnStartInputView(EditorInfo? attribute, bool restarting)
        {
            base.OnStartInputView(attribute, restarting);

            //Layout and keys
            var keyboard = new Keyboard(this, keyboardLayouts.ElementAt(layoutIndex).Value.Layout());
            keyboardView!.Keyboard = keyboard;
            keyboardKeys = keyboard.Keys;
            // The E key code marks the exponent key. Its label comes from the ExponentPrefix
            // preference, "e" by default.
            var exp = keyboardKeys.LastOrDefault(key => key.Codes![0] == (int)Keycode.E);       //Exponent key
            var variants = string.Concat(shiftVariants);

            if (exp is not null) exp.Label = new Java.Lang.String(ExponentPrefix);

            //Space key
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
                keyboardKeys.Last(key => key.Codes![0] == (int)Keycode.Space).Label = new Java.Lang.String("⎵");

            //Return key
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P) 
                keyboardKeys.Last(key => key.Codes![0] == (int)Keycode.NumpadEnter).Label = new Java.Lang.String("⏎");

            //BackSpace key
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P) 
                keyboardKeys.Last(key => key.Codes![0] == (int)Keycode.Del).Label = new Java.Lang.String("⌫");

            //Shift key
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P) 
                keyboardKeys.Last(key => key.Codes![0] == (int)Keycode.ShiftRight).Label = new Java.Lang.String("⧋");

            //Named keys (they will change with shift or layout)
            mutableKeys = keyboardKeys.Where(key => key.Codes![0] < 26).ToArray();
            // Each name is rebuilt into a new Keyname from its Textets, so Shift relabelling acts
            // on these instances rather than on the layout's source list. ExtendedKeynames are
            // appended only for the first layout.
            mutableKeynames = 
                keyboardLayouts.ElementAt(layoutIndex).Value.MoreKeys
                    .Select(kname => new Keyname(kname.Textets))
                .Concat(layoutIndex >= 1 ?
                    Enumerable.Empty<Keyname>() : ExtendedKeynames)
                .ToArray();

            //Other keys without text field, labelled with a single variable character
            singularKeyObjects = keyboardKeys.Where(key => key.Codes![0] > 25 && TextUtils.IsEmpty(key.Text)).Cast<object>()
                .Concat(mutableKeynames.Where(kname => kname.Commitment == "").Cast<object>())
                .Where(kobj => GetLabel(kobj).Length == 1 && variants.Contains(GetLabel(kobj)[0])).ToArray();
            // Starts from the first page of names each time a view is started.
            MutateKeys(0);
        }

        public override void OnDestroy()
        {
            Billing!.EndConnection();
            Billing = null;
            base.OnDestroy();
        }

        public async void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[]? keyCodes)
        {
            if (CurrentInputConnection is null) return;
            switch (primaryCode)
            {
                case Keycode.Del:       //BackSpace
                    // Without a selection, one character before the cursor is deleted. With a
                    // selection, committing empty text replaces it.
                    if (TextUtils.IsEmpty(CurrentInputConnection.GetSelectedText(0))) CurrentInputConnection.DeleteSurroundingText(1, 0);
                    else CurrentInputConnection.CommitText("", 1);
                    break;

                case Keycode.ShiftRight:         //Change Shift state
                    foreach (var obj in singularKeyObjects!)
                    {
                        var label = GetLabel(obj)[0];
                        var j = 0;
                        // j receives the symbol's position inside its group, and the label moves
                        // to the same position in the next group, wrapping from the last group to
                        // the first, and within a shorter next group. For example, '(' is at j = 0
                        // in "()", so it becomes '{', then '[', then '⌈', and so on; '‴' becomes ')'.
                        var i = shiftVariants.FindIndex(chars => (j = chars.IndexOf(label)) >= 0);
                        var next = shiftVariants[++i % shiftVariants.Count];
                        SetLabel(obj, $"{next[j % next.Length]}");
                    }
                    // Re-applies the current page so that renamed Keyname labels reach the visible
                    // keys.
                    MutateKeys(nameIndex);
                    break;
                case Keycode.SwitchCharset:          //Change layout and renew purchases
                    // Stepping past the last layout first refreshes purchases, which may append
                    // paid layouts. The index then lands on the first added layout, or wraps to 0
                    // if the count is unchanged.
                    if (++layoutIndex == keyboardLayouts.Count) await RenewPurchasesAsync();
                    layoutIndex = layoutIndex < keyboardLayouts.Count ? layoutIndex : 0;
                    OnStartInputView(null, false);
                    break;

                case Keycode.PageUp:
                    // Pages back by one screen of slots, stopping at 0.
                    if (nameIndex > 0) MutateKeys(Java.Lang.Math.Max(nameIndex - mutableKeys!.Count, 0));
                    break;
                case Keycode.PageDown:
                    // Pages forward but clamps so the last page is full. For example, with 10
                    // slots and 52 names, paging goes 0, 10, 20, 30, 40, then min(50, 42) = 42.
                    if (nameIndex < mutableKeynames!.Length - mutableKeys!.Count)
                        MutateKeys(Java.Lang.Math.Min(nameIndex + mutableKeys.Count,
                            mutableKeynames.Length - mutableKeys.Count));
                    break;
                case Keycode.Settings:
                    // Settings opens MainActivity only when the focused editor belongs to another
                    // app. NewTask is set because the activity is started from a service.
                    if (CurrentInputEditorInfo!.PackageName != PackageName)
                        StartActivity(new Intent(this, typeof(MainActivity))
                            .AddFlags(ActivityFlags.NewTask));
                    break;

                default:
                    var pressed = -(int)primaryCode;
                    if (pressed > 0)
                    {
                        // Negative key codes pick a layout by its 1-based position. An index
                        // beyond the current layouts is tried only if it is within
                        // AdditionalCharacters and a refreshed purchase query yields enough
                        // layouts. Otherwise the SwitchCharset key loses its label instead of
                        // switching.
                        if (pressed > keyboardLayouts.Count &&
                            (pressed > AdditionalCharacters.Count || pressed > await RenewPurchasesAsync()))
                            keyboardKeys!.Last(key => key.Codes![0] == (int)Keycode.SwitchCharset).Label = null;
                        else
                        {
                            layoutIndex = pressed - 1;
                            OnStartInputView(null, false);
                        }
                    }
                    else CurrentInputConnection.CommitText(keyboardKeys!.Last(key => key.Codes![0] == -pressed).Label, 1);
                    break;
            }
        }

        public void OnPress([GeneratedEnum] Keycode primaryCode)
        {
            // While held, the charset key shows the name of the layout it will switch to, wrapping
            // with modulo to the first layout.
            if (primaryCode == Keycode.SwitchCharset) keyboardKeys!.Last(key => key.Codes![0] == (int)primaryCode).Label = new Java.Lang.String(keyboardLayouts.ElementAt((layoutIndex + 1) % keyboardLayouts.Count).Key);
        }
        public void OnRelease([GeneratedEnum] Keycode primaryCode) { }
        // Receives the Text of keys that have one, such as name slots with a commitment, and
        // commits it as is.
        public void OnText(ICharSequence? text) { CurrentInputConnection!.CommitText(text, 1); }
        public void SwipeDown() { }
        public void SwipeLeft() { }
        public void SwipeRight() { }
        public void SwipeUp() { }

        // Handles both billing callbacks and the results of RenewPurchasesAsync. It acknowledges
        // any purchased items not yet acknowledged, loads the public key from the purchase.dat
        // asset, and then adds or removes the paid layouts.
        public async void OnPurchasesUpdated(BillingResult p0, IList<Purchase>? p1)
        {
            var signer = Signature.GetInstance("SHA1withRSA");
            if (p1 is null) return;
            foreach (var pur in p1.Where(pur => pur.PurchaseState == PurchaseState.Purchased && !pur.IsAcknowledged)) await Billing!.AcknowledgePurchaseAsync(AcknowledgePurchaseParams.NewBuilder().SetPurchaseToken(pur.PurchaseToken).Build());
            using var stream = new BinaryReader(Assets!.Open("purchase.dat"));
            signer.InitVerify(
                KeyFactory.GetInstance("RSA").GeneratePublic(new X509EncodedKeySpec(
                    stream.ReadBytes(stream.ReadInt16()).Select((b, i) => (byte)(b ^ ~i)).ToArray()))
            );
            // Any exception from decoding or verification counts as an invalid signature rather
            // than ending the callback.
            bool VerifyValidSignature(Purchase purchase)
            {
                try
                {
                    signer.Update(Encoding.UTF8.GetBytes(purchase.OriginalJson));
                    return signer.Verify(Base64.Decode(purchase.Signature, Base64Flags.Default));
                }
                catch
                {
                    return false;
                }
            }
            bool PurchaseVerified(Purchase purchase) =>
                purchase.Products.Contains(ProductId) && purchase.IsAcknowledged && VerifyValidSignature(purchase);
            

            // A single verified purchase of ProductId adds every purchasable layout not already
            // present. Entries with fewer than 9 symbols, such as Logical's 8, use the smaller
            // resource.
            if (p1?.Any(PurchaseVerified) == true)
                foreach (var key in AdditionalCharacters.Keys.Where(key => !keyboardLayouts.ContainsKey(key)))        //Include layouts of purchased keys (if any)
                    keyboardLayouts.Add(key, key switch
                    {
                        "Greek" => (() => Resource.Xml.keys_layout_greek, AdditionalCharacters[key].Select(c => new Keyname($"{c}", ""))),
                        var k when AdditionalCharacters[k].Length < 9 => (() => Resource.Xml.keys_layout_more1, AdditionalCharacters[k].Select(c => new Keyname($"{c}", ""))),
                        _ => (() => Resource.Xml.keys_layout_more2, AdditionalCharacters[key].Select(c => new Keyname($"{c}", ""))),
                    });
            else keyboardLayouts.Keys.Where(key => AdditionalCharacters[key] != "").ToList().ForEach(key => keyboardLayouts.Remove(key));     //Remove layouts of purchasable keys (if any)
        }

        // Handles both kinds of items gathered in singularKeyObjects. A null Key label formats as
        // an empty string.
        private string GetLabel(object keyObject) => keyObject is Keyboard.Key key ? $"{key.Label}" : ((Keyname)keyObject).Label;

        private void SetLabel(object keyObject, string value)
        {
            if (keyObject is Keyboard.Key key) key.Label = new Java.Lang.String(value);
            else ((Keyname)keyObject).Label = value;
        }

        // Copies names from newIndex onward into the slots, clearing the Text when there is no
        // commitment so the key falls back to its code. Slots past the end of the list are
        // blanked. SetInputView refreshes the shown keyboard.
        void MutateKeys(int newIndex)
        {
            nameIndex = newIndex;

            for (var i = mutableKeys!.Count - 1; i >= 0; i--)
                if (nameIndex + i < mutableKeynames!.Length)
                {
                    mutableKeys[i].Label = new Java.Lang.String(mutableKeynames[nameIndex + i].Label);
                    mutableKeys[i].Text = mutableKeynames[nameIndex + i].Commitment != "" ? new Java.Lang.String(mutableKeynames[nameIndex + i].Commitment) : null;
                }
                else
                {
                    mutableKeys[i].Label = mutableKeys[i].Text = new Java.Lang.String("");
                }
            SetInputView(keyboardView);
        }

        // Queries current in-app purchases and passes them through OnPurchasesUpdated. It returns
        // the layout count as it stands on return, which callers compare against the index they
        // want.
        async Task<int> RenewPurchasesAsync() 
        {
            var paramsBuilder = QueryPurchasesParams.NewBuilder();
            paramsBuilder.SetProductType("inapp");     //Arg is a Constants.TypeXXX
            var result = await Billing!.QueryPurchasesAsync(paramsBuilder.Build());
            OnPurchasesUpdated(result.Result, result.Purchases);
            return keyboardLayouts.Count;
        }
    }
}
