/*
 * Declares the platform services the keyboard relies on: user key names, extra character mappings,
 * exponent and key-width settings, enabled state, toast messages, input-method setup and an
 * awaitable billing flow.
 */
using System.Threading.Tasks;

namespace Math_Keyboard
{
    public interface IPlatformSupport
    {
        System.Collections.ObjectModel.ObservableCollection<Math_Keyboard.Public.Keyname> UserKeynames { get; }
        System.Collections.Generic.Dictionary<string, string> AdditionalCharacters { get; }
        string ExponentPrefix { get; set; }
        int UserKeyWidth { get; set; }

        bool IsEnabled { get; }

        void ToastText(string message);
        void EnableInputMethod();
        void SelectInputMethod();

        Task<string> LaunchBillingFlowAsync();
    }
}
