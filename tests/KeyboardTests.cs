/*
 * Opens a notes field holding "ab" for each test and drives MathImeService by key label through
 * the simulated phone. The tests cover several behaviors: named keys commit their text, pages step
 * through the basic names, character and backspace keys edit the field, and the shift, layout and
 * popup keys change layouts. They also check that unpaid or unverified layouts stay locked and
 * that the settings key launches the app.
 */
using System;
using System.Linq;
using Android.BillingClient.Api;
using Android.Views;
using Math_Keyboard.Droid;
using Math_Keyboard.Public;
using Xunit;

/// <summary>The keyboard (MathImeService) on a text field of another app.</summary>
public class KeyboardTests : PhoneTest
{
    /// <summary>
    /// Basic name labels, in the order that the pages show them.
    /// </summary>
    static readonly string[] Basic = Keyname.BasicKeynames.Select(key => key.Label).ToArray();

    public KeyboardTests() => Phone.OpenField("com.example.notes", "ab");

    [Fact]
    public void NamedKeysCommitTheirTextAndPageThroughAllNames()
    {
        // A page holds 14 names.
        Assert.Equal(Basic.Take(14), Names);
        Tap("sin", "π");
        Assert.Equal("absin(pi", Phone.Field.Text);

        // Pages step by 14, and the last page is pulled back so that it ends on the final name: 0,
        // 14, 28, then 30. A further ▼ stays on 30, and ▲ goes to 16 and then 2.
        Tap("▼", "▼", "▼");
        Assert.Equal(Basic.Skip(30), Names);
        Tap("▼");
        Assert.Equal(Basic.Skip(30), Names);
        Tap("▲", "▲");
        Assert.Equal(Basic.Skip(2).Take(14), Names);
        Tap("▲", "▲");
        Assert.Equal(Basic.Take(14), Names);
    }

    [Fact]
    public void CharacterKeysCommitTheirLabel()
    {
        // The space and return keys commit " " and a newline, not their symbols.
        Tap("7", "+", "(", "⎵", "⏎", "e", ",");
        Assert.Equal("ab7+( \ne,", Phone.Field.Text);
    }

    [Fact]
    public void BackspaceDeletesTheCharacterBeforeTheCursorOrTheSelection()
    {
        // The cursor sits after "ab", so one character, "b", goes.
        Tap("⌫");
        Assert.Equal("a", Phone.Field.Text);

        // Selecting "in" in "sin(x)" makes backspace remove the selection and leave the cursor at
        // 1.
        Phone.Field.Text = "sin(x)";
        (Phone.Field.SelectionStart, Phone.Field.SelectionEnd) = (1, 3);
        Tap("⌫");
        Assert.Equal("s(x)", Phone.Field.Text);
        Assert.Equal(1, Phone.Field.SelectionStart);
    }

    [Fact]
    public void ShiftMovesBracketsAndNamesWithoutTextToTheNextGroup()
    {
        foreach (var bracket in new[] { "{", "[", "⌈", "⌊", "°", "(" }) Tap("⧋", bracket);
        Assert.Equal("ab{[⌈⌊°(", Phone.Field.Text);
        Assert.Contains("sin", Names);

        // Layout 4 puts "(" among the named keys.
        Pick(4);
        Assert.Contains("(", Names);
        Tap("⧋", "{", "⌈");
        Assert.Equal("ab{[⌈⌊°({⌈", Phone.Field.Text);
    }

    [Fact]
    public void LayoutKeyShowsTheNextNameWhilePressedAndGoesRoundTheFreeLayouts()
    {
        ((Android.InputMethodServices.KeyboardView.IOnKeyboardActionListener)Phone.InputMethod).OnPress(Keycode.SwitchCharset);
        Assert.Equal("User", $"{Phone.Keys.Single(key => key.Codes[0] == (int)Keycode.SwitchCharset).Label}");

        // Each press moves to the next free layout, given by its first name, and the fourth press
        // returns to the basic names.
        foreach (var (label, first) in new[] { ("User", "F1"), ("⇄", "A"), ("⇄", "!"), ("⇄", Basic[0]) })
        {
            Tap(label);
            Assert.Equal(first, Names[0]);
        }
    }

    [Fact]
    public void PopupPicksALayoutByPositionAndNotAnUnpaidOne()
    {
        foreach (var position in new[] { 5, 14 })
        {
            Phone.OpenField("com.example.notes", "ab");
            Pick(3);
            Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXYZ", string.Concat(Names));
            Tap("▼", "z");
            Assert.Equal("abz", Phone.Field.Text);

            // An unpaid position changes nothing: the ▼ page of the letters layout stays in view.
            Pick(position);
            Assert.False(Phone.Tap("⇄"));
            Assert.Equal("abcdefghijklmnopqrstuvwxyz", string.Concat(Names));
        }
    }

    [Fact]
    public void PurchaseWhoseSignatureDoesNotVerifyUnlocksNothing()
    {
        // The purchase names the product, but its signature does not verify.
        BillingClient.Held.Add(new Purchase("{\"productIds\":[\"ixrevik.additional_characters\"],\"purchaseToken\":\"t\",\"purchaseState\":0}", Convert.ToBase64String(new byte[256])));
        try
        {
            foreach (var _ in Enumerable.Range(0, 4)) Tap("⇄");
            // The purchase is acknowledged even though its signature fails, yet Pick(5) still
            // shows the basic names.
            Assert.True(BillingClient.Held[0].IsAcknowledged);
            Pick(5);
            Assert.Equal(Basic.Take(14), Names);
        }
        finally { BillingClient.Held.Clear(); }
    }

    [Fact]
    public void SettingsKeyLaunchesTheAppFromAnotherAppsFieldOnly()
    {
        Tap("⚙");
        var launched = Assert.IsType<MainActivity>(Phone.Activity);

        // From a field of the app itself, ⚙ starts nothing new, and the same activity stays.
        Phone.OpenField("com.teldedor.math_keyboard");
        Tap("⚙");
        Assert.Same(launched, Phone.Activity);
    }

    [Fact]
    public void UserLayoutShowsTheUsersKeys()
    {
        Pick(2);
        // The user layout has six slots, and the three unused ones have empty labels.
        Assert.Equal(new[] { "F1", "F2", "F3", "", "", "" }, Names);
        Tap("F2");
        Assert.Equal("abF2(", Phone.Field.Text);
    }
}
