/*
 * Settings page whose buttons call the platform service to enable or select the input method, or
 * to buy after the user confirms that the extra characters display correctly. On each appearance,
 * the Enable button is tinted to show whether the input method is already enabled.
 */
using System;
using System.Linq;
using System.Text.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Math_Keyboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Accent color highlights Enable only while the input method is still disabled.
            enableButton.TextColor = App.PlatformService.IsEnabled ? Color.Default : Color.Accent;
        }

        async void OnClicked(object sender, EventArgs args)
        {
            string message = null;

            // Actions are chosen by the button's visible caption, so a caption that matches no
            // case does nothing.
            switch (((Button)sender).Text)
            {
                case "Enable":
                    App.PlatformService.EnableInputMethod();
                    break;

                case "Select":
                    App.PlatformService.SelectInputMethod();
                    break;

                case "Buy":
                    // Characters with an empty value are left out of the preview.
                    bool answer = await DisplayAlert("Before proceeding",
                        "On different devices and Android levels, some rare characters may " +
                        "not be rendered properly.  Only if you are satisfactory with the " +
                        "appearance of the following characters, will you be brought to the " +
                        "billing dialog." +
                        String.Concat(App.PlatformService.AdditionalCharacters
                            .Where(kvp => kvp.Value != "")
                            .Select(kvp => "\n\n" + kvp.Key + "\n" + kvp.Value)) +
                        "\n\nAre you satisfied with the appearance of the above characters?",
                        "Yes", "No");

                    if (answer)
                    {
                        message = await App.PlatformService.LaunchBillingFlowAsync();
                        // Any non-empty message from the billing flow is treated as an error and
                        // shown; an empty string means success, and declining skips both steps.
                        answer = message != "";
                    }
                    if (answer)
                    {
                        await DisplayAlert("Error", message, "OK");
                    }
                    break;
            }
        }
    }
}
