/*
 * Drives the app's own screens on the simulated phone, through the navigation stack, the key list,
 * the settings page and the ad banners. Each test starts from a fresh launch and ends by resetting
 * the user's keys. The tests check several things: key edits are saved to UserKeys.json with a
 * version header line, cut and paste reorder keys, keys left under HOME move into the data folder
 * in a new process, and the store's answers are printed as alerts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Gms.Ads;
using Math_Keyboard;
using Math_Keyboard.Public;
using Xamarin.Essentials;
using Xamarin.Forms;
using Math_Keyboard.Droid;
using Platform = Xamarin.Forms.Platform.Android.Platform;
using Xunit;

/// <summary>The app's screens: MainActivity, App and its pages on the phone.</summary>
public class AppTests : PhoneTest, IDisposable
{
    /// <summary>
    /// Same folder and name as the file that the app's key edits are expected to write.
    /// </summary>
    static string UserKeysFile => Path.Combine(FileSystem.AppDataDirectory, "UserKeys.json");

    /// <summary>
    /// Each test is given a newly launched app, so the first page it sees is Settings over the key
    /// list.
    /// </summary>
    public AppTests() => Phone.Launch();

    // The user's keys stay F1, F2, F3 for the next test.
    public void Dispose()
    {
        // The rows are rebuilt rather than kept, so a test that renames, removes or reorders keys
        // cannot leak its changes into the next test.
        UserKeys.Clear();
        foreach (var i in new[] { 1, 2, 3 }) UserKeys.Add(new Keyname($"F{i}", $"F{i}("));
    }

    /// <summary>
    /// The page on top of the navigation stack: Settings after launch, or Edit Key after a row is
    /// selected or Add is activated.
    /// </summary>
    static Page Top => Navigation.CurrentPage;

    /// <summary>
    /// Fills the Edit Key page and pops it; the popping is what makes the app save, remove or
    /// ignore the edit.
    /// </summary>
    static void Edit(string label, string text)
    {
        Assert.Equal("Edit Key", Top.Title);
        Find<Entry>(Top).Text = label;
        Find<Editor>(Top).Text = text;
        Navigation.PopAsync();
    }

    /// <summary>
    /// Toolbar items sit on the root page, the key list, so this works whichever page is on top.
    /// </summary>
    static void Toolbar(string text) => ((IMenuItemController)Navigation.RootPage.ToolbarItems.Single(item => item.Text == text)).Activate();

    /// <summary>
    /// A radio button is matched by its Value as text, such as "e" or "2".
    /// </summary>
    static RadioButton Radio(string value) => Find<RadioButton>(Top, radio => $"{radio.Value}" == value);

    /// <summary>
    /// Context actions come from the templated cell of the given row, so row numbers follow the
    /// current order of UserKeys.
    /// </summary>
    static MenuItem ContextAction(int row, string text) =>
        ((TextCell)KeyList.TemplatedItems[row]).ContextActions.Single(item => item.Text == text);

    [Fact]
    public void LaunchShowsSettingsOverTheKeyListOnFirstLaunch()
    {
        // The stack lists the bottom page first: the key list lies under Settings.
        Assert.Equal(new[] { "Edit Keys", "Settings" }, Navigation.Navigation.NavigationStack.Select(page => page.Title));
        Assert.Equal(new[] { "F1 F1(", "F2 F2(", "F3 F3(" }, UserKeys.Select(key => $"{key.Label} {key.Commitment}"));
    }

    [Fact]
    public void AddedKeyIsSavedAndShownOnTheUserLayout()
    {
        // Popping Settings uncovers the key list, which holds the Add toolbar item and the rows.
        Navigation.PopAsync();
        Toolbar("Add");
        Assert.Equal("", Find<Entry>(Top).Text);
        Edit("tanh", "tanh(");

        Assert.Equal("tanh(", UserKeys.Last().Commitment);
        var lines = File.ReadAllLines(UserKeysFile);
        // The first line of the file is the app's version and build; the second line is the JSON
        // array of keys.
        Assert.Equal(new[] { AppInfo.VersionString, AppInfo.BuildString }, JsonSerializer.Deserialize<string[]>(lines[0]));
        Assert.Equal("tanh(", JsonSerializer.Deserialize<Keyname[]>(lines[1]).Last().Commitment);

        Toolbar("Add");
        // A key with an empty label and text is not added, so the count stays at the three
        // defaults plus tanh.
        Edit("", "");
        Assert.Equal(4, UserKeys.Count);

        Phone.OpenField("com.example.notes");
        // Position 2 of the layout popup is the user layout, where the new key can be tapped.
        Pick(2);
        Tap("tanh");
        Assert.Equal("tanh(", Phone.Field.Text);
    }

    [Fact]
    public void EditedKeyIsSavedInPlaceUnchangedLeavesTheFileClearedIsRemoved()
    {
        Navigation.PopAsync();
        KeyList.SelectedItem = UserKeys[1];
        Edit("F2", "F2(x)");
        Assert.Equal("F2(x)", UserKeys[1].Commitment);
        Assert.Contains("F2(x)", File.ReadAllText(UserKeysFile));

        // With the file deleted, saving an unchanged key must not write it again, so the file
        // stays absent.
        File.Delete(UserKeysFile);
        KeyList.SelectedItem = UserKeys[1];
        Edit("F2", "F2(x)");
        Assert.False(File.Exists(UserKeysFile));

        KeyList.SelectedItem = UserKeys[1];
        // Clearing both fields removes the row, so F2 is dropped and F1 and F3 close up.
        Edit("", "");
        Assert.Equal(new[] { "F1", "F3" }, UserKeys.Select(key => key.Label));
    }

    [Fact]
    public void CutAndPastePutsTheKeyAboveTheRowPastedOn()
    {
        // Paste is disabled until a key has been cut.
        Assert.False(ContextAction(0, "Paste").IsEnabled);
        ((IMenuItemController)ContextAction(0, "Cut")).Activate();
        Assert.Contains("Toast: Moved to clipboard", $"{Printed}");
        Assert.True(ContextAction(1, "Paste").IsEnabled);

        ((IMenuItemController)ContextAction(1, "Paste")).Activate();
        Assert.Equal(new[] { "F2", "F1", "F3" }, UserKeys.Select(key => key.Label));
        Assert.False(ContextAction(1, "Paste").IsEnabled);
    }

    [Fact]
    public void NewProcessMovesKeysLeftInHomeToTheDataFolderAndShowsThem()
    {
        var home = Directory.CreateTempSubdirectory().FullName;
        var left = Directory.CreateDirectory(Path.Combine(home, "Documents")).FullName;
        // An old file under HOME/Documents with a version line and one key in the older "Textets"
        // form.
        File.WriteAllText(Path.Combine(left, "UserKeys.json"), "[\"1.0\",\"1\"]\n[{\"Textets\":[\"sec\",\"sec(\"]}]");
        // With XDG_DATA_HOME removed, the new process takes its data folder from HOME, which is
        // the folder checked at the end.
        var start = new ProcessStartInfo("dotnet", "example.dll") { RedirectStandardOutput = true, Environment = { ["HOME"] = home, ["XDG_DATA_HOME"] = null } };
        using var process = Process.Start(start);
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        // The process prints its pages, the moved key and the field, which shows that the key was
        // read from the old file before it was moved.
        Assert.Contains("Pages: Edit Keys > Settings\nKey: sec = sec(\nField: ", output);
        Assert.False(File.Exists(Path.Combine(left, "UserKeys.json")));
        Assert.True(File.Exists(Path.Combine(home, ".local/share/com.teldedor.math_keyboard/files/UserKeys.json")));
    }

    [Fact]
    public void SettingsEnableSelectAndPreferences()
    {
        var settings = Top;
        var enable = Find<Button>(settings, button => button.Text == "Enable");
        // The Enable button is drawn in the accent color until it is clicked.
        Assert.Equal(Color.Accent, enable.TextColor);
        enable.SendClicked();
        Assert.Equal(Color.Default, enable.TextColor);
        Find<Button>(settings, button => button.Text == "Select").SendClicked();
        Assert.Contains("Input method picker: com.teldedor.math_keyboard chosen", $"{Printed}");

        // The defaults are "e" and "2"; the test sets them back at the end so later tests see the
        // usual layout.
        Assert.True(Radio("e").IsChecked);
        Assert.True(Radio("2").IsChecked);
        Radio("E").IsChecked = true;
        Radio("6").IsChecked = true;
        Phone.OpenField("com.example.notes");
        Tap("E");
        // With "6" chosen, the user layout shows only F1 and F2, not all three keys.
        Pick(2);
        Assert.Equal(new[] { "F1", "F2" }, Names);
        Radio("e").IsChecked = true;
        Radio("2").IsChecked = true;
        Assert.Equal("E", Phone.Field.Text);

        // Settings can be reopened from the key list's toolbar once it has been popped.
        Navigation.PopAsync();
        Toolbar("Settings");
        Assert.Equal("Settings", Top.Title);
    }

    [Fact]
    public void BuyListsPurchasableSetsAndShowsTheStoresAnswer()
    {
        var buy = Find<Button>(Top, button => button.Text == "Buy");
        // With a false answer, the alert is cancelled, so no purchase is tried and only the
        // printed list of sets is checked.
        Phone.AlertAnswer = false;
        buy.SendClicked();
        var alert = $"{Printed}";
        Assert.Contains("\n\nLogical\n¬∧∨⊻⊼⊽⋀⋁", alert);
        Assert.Contains("\n\nGreek\nΑΒΓ", alert);
        Assert.DoesNotContain("Criteri-R", alert);
        Assert.DoesNotContain("Error", alert);

        Phone.AlertAnswer = true;
        // With no keyboard shown, Buy reports an error instead of going to the store.
        Phone.CloseKeyboard();
        buy.SendClicked();
        Assert.Contains("Alert: Error: Please enable and select Math Keyboard first.", $"{Printed}");
        Phone.OpenField("com.example.notes");
        buy.SendClicked();
        Assert.Contains("Alert: Error: Product ixrevik.additional_characters is not available.", $"{Printed}");
    }

    [Fact]
    public void EveryPageShowsAnAdSizedBanner()
    {
        // Every page on the stack, Settings and the key list, is checked.
        foreach (var page in Navigation.Navigation.NavigationStack)
        {
            var view = Find<AdMobView>(page);
            var ad = (AdView)((AdMobRenderer)Platform.GetRenderer(view)).Control;
            Assert.Equal("ca-app-pub-0000000000000000/0000000000", ad.AdUnitId);
            // The view asks for exactly the height of the banner that its renderer chose.
            Assert.Equal(ad.AdSize.Height, view.HeightRequest);
        }
    }
}
