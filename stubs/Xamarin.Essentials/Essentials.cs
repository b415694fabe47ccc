// Stand-in for Xamarin.Essentials, whose netstandard build throws for all of these: preferences in a
// file in the app data folder, the app's version from its manifest, version tracking, the current
// activity and the phone's screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        static string appDataDirectory;

        /// <summary>The app's own folder on the phone; a test may set it before first use.</summary>
        public static string AppDataDirectory
        {
            get => Directory.CreateDirectory(appDataDirectory ??= Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), Phone.Package, "files")).FullName;
            set => appDataDirectory = value;
        }
    }

    public static class Preferences
    {
        static string FileName => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        static Dictionary<string, string> Load() => File.Exists(FileName) ?
            JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName)) : new();

        public static string Get(string key, string defaultValue) => Load().GetValueOrDefault(key, defaultValue);
        public static int Get(string key, int defaultValue) => int.Parse(Get(key, $"{defaultValue}"));

        public static void Set(string key, string value)
        {
            var values = Load();
            values[key] = value;
            File.WriteAllText(FileName, JsonSerializer.Serialize(values));
        }

        public static void Set(string key, int value) => Set(key, $"{value}");
    }

    public static class AppInfo
    {
        public static string VersionString => Phone.VersionName;
        public static string BuildString => Phone.VersionCode;
    }

    public static class VersionTracking
    {
        const string VersionsKey = "VersionTracking.Versions";
        static bool? isFirstLaunchEver;

        /// <summary>Whether no version had been tracked before this process's first Track.</summary>
        public static bool IsFirstLaunchEver => isFirstLaunchEver.Value;

        public static void Track()
        {
            var versions = Preferences.Get(VersionsKey, "");
            isFirstLaunchEver ??= versions == "";
            if (!versions.Split('|').Contains(AppInfo.VersionString))
                Preferences.Set(VersionsKey, versions == "" ? AppInfo.VersionString : $"{versions}|{AppInfo.VersionString}");
        }
    }

    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }
        public static Context AppContext => CurrentActivity.ApplicationContext;

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;
    }

    public readonly record struct DisplayInfo(double Width, double Height, double Density);

    public static class DeviceDisplay
    {
        /// <summary>The phone's screen: 1080 × 2340 pixels at density 2.75.</summary>
        public static DisplayInfo MainDisplayInfo => new(1080, 2340, 2.75);
    }
}
