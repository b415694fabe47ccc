/*
 * Code-behind for a compiled XAML page that only loads its layout and adds no behavior.
 */
using Math_Keyboard.Public;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Math_Keyboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeynameEntryPage : ContentPage
    {
        public KeynameEntryPage()
        {
            InitializeComponent();
        }

    }
}
