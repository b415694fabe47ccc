/*
 * Lists keynames in a ListView and opens an entry page to add or edit one, keeping the chosen item
 * and a JSON snapshot of it in fields until this page reappears. When it reappears, the item is
 * removed if every textet is empty; otherwise it is stored in the collection if its serialized
 * form changed. Cut moves an item into a one-slot clipboard, and paste inserts it before a target
 * and empties the clipboard.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using Math_Keyboard.Public;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Math_Keyboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class KeynamesPage : ContentPage
	{
		string oldJsonText;
		Keyname currentKeyname;
		Keyname clipboard;

		/// <summary>
		/// The ListView must be the page's Content, and its ItemsSource must be an
		/// ObservableCollection, or these casts throw.
		/// </summary>
		ObservableCollection<Keyname> CurrentKeynames => (ObservableCollection<Keyname>)((ListView)Content).ItemsSource;

		public Command<Keyname> PasteCommand { get; }

		public KeynamesPage()
		{
			InitializeComponent();

			// Paste is enabled only while the clipboard holds an item, and ChangeCanExecute
			// refreshes the bound menu items after each change.
			PasteCommand = new Command<Keyname>(target =>
			{
				CurrentKeynames.Insert(CurrentKeynames.IndexOf(target), clipboard);
				clipboard = null;
				PasteCommand.ChangeCanExecute();
			}, arg => clipboard != null);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Process current keyname
			if (currentKeyname != null)
			{
				// Find current keyname in keynames collection
				int index = CurrentKeynames.IndexOf(currentKeyname);
				// The entry page edits this same object through bindings, so comparing its JSON
				// with the snapshot taken before navigation is how edits are detected.
				string jsonText = JsonSerializer.Serialize(currentKeyname);

				// If all text has been eliminated, delete from collection
				if (currentKeyname.Textets.All(textet => textet == ""))
				{
					CurrentKeynames.Remove(currentKeyname);
				}
				// If item has changed and all text has not been eliminated, save in collection
				else if (jsonText != oldJsonText)
				{
					// A negative index means the item came from OnAddItemClicked, so it is
					// appended at the end.
					if (index < 0)
						CurrentKeynames.Add(currentKeyname);
					else
						CurrentKeynames[index] = currentKeyname;
				}

				// Clearing this lets OnItemSelected open another item and stops the next
				// OnAppearing from processing this one again.
				currentKeyname = null;
			}
		}
		// Handle addition clicked
		async void OnAddItemClicked(object sender, EventArgs eventArgs)
		{
			currentKeyname = new Keyname();
			oldJsonText = JsonSerializer.Serialize(currentKeyname);

			await Navigation.PushAsync(new KeynameEntryPage { BindingContext = currentKeyname });
		}

		async void OnItemSelected(object sender, SelectedItemChangedEventArgs eventArgs)
		{
			// The null check on currentKeyname stops a second edit page from opening while one is
			// pending. Resetting SelectedItem below raises this handler with null, which the type
			// test skips.
			if (eventArgs.SelectedItem is Keyname keyname && currentKeyname == null)
			{
				currentKeyname = keyname;
				oldJsonText = JsonSerializer.Serialize(currentKeyname);

				await Navigation.PushAsync(new KeynameEntryPage { BindingContext = currentKeyname });
			}
			((ListView)sender).SelectedItem = null;
		}

		void OnCutItemClicked(object sender, EventArgs eventArgs)
		{
			clipboard = (Keyname)((MenuItem)sender).CommandParameter;
			PasteCommand.ChangeCanExecute();

			CurrentKeynames.Remove(clipboard);
			App.PlatformService.ToastText("Moved to clipboard");
		}

		async void OnSettingsClicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new SettingsPage());
		}
	}
}
