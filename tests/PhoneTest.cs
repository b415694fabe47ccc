using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Math_Keyboard.Droid;
using Math_Keyboard.Public;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

// MathImeService's statics, the preferences and the app's data folder are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The app installed on a phone of its own: a new home and data folder, with what the phone prints kept.</summary>
public abstract class PhoneTest
{
    protected static readonly string Home = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter Printed = new();

    static PhoneTest()
    {
        Environment.SetEnvironmentVariable("HOME", Home);
        FileSystem.AppDataDirectory = Directory.CreateTempSubdirectory().FullName;
        Phone.Install(typeof(MainActivity).Assembly);
    }

    protected PhoneTest() => Console.SetOut(Printed);

    protected static NavigationPage Navigation => (NavigationPage)Application.Current.MainPage;
    protected static ListView KeyList => (ListView)((ContentPage)Navigation.RootPage).Content;
    protected static ObservableCollection<Keyname> UserKeys => (ObservableCollection<Keyname>)KeyList.ItemsSource;

    protected static T Find<T>(Element root, Func<T, bool> match = null) =>
        ((IElementController)root).Descendants().OfType<T>().First(element => match?.Invoke(element) ?? true);

    /// <summary>The labels of the keyboard's named keys, which MutateKeys fills.</summary>
    protected static string[] Names => Phone.Keys.Where(key => key.Codes[0] is >= 0 and < 26).Select(key => $"{key.Label}").ToArray();

    protected static void Tap(params string[] labels) => Assert.All(labels, label => Assert.True(Phone.Tap(label), label));

    /// <summary>Picks a layout by its position in the layout key's popup.</summary>
    protected static void Pick(int position)
    {
        Assert.True(Phone.LongPress("⇄"));
        Tap($"{position}");
    }
}
