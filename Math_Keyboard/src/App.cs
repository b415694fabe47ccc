/*
 * Sets up the app at launch: starts version tracking, resolves the platform service into a shared
 * static field, and opens a navigation stack rooted at KeynamesPage, adding SettingsPage on top
 * only on the first launch ever.
 */
using Math_Keyboard.Public;
using System;
using System.Text.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Math_Keyboard
{
    public partial class App : Application
    {
        /// <summary>
        /// Assigned in the constructor; DependencyService.Get returns null when no platform has
        /// registered an implementation.
        /// </summary>
        internal static IPlatformSupport PlatformService;

        public App()
        {
            // Init Version
            Xamarin.Essentials.VersionTracking.Track();

            // https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/dependency-service/introduction
            PlatformService = DependencyService.Get<IPlatformSupport>();

            InitializeComponent();
            MainPage = new NavigationPage(new KeynamesPage());

            // Handle first app launch
            if (VersionTracking.IsFirstLaunchEver)
            {
                // Relies on MainPage already being a NavigationPage, so settings opens above the
                // keynames page.
                MainPage.Navigation.PushAsync(new SettingsPage());
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
