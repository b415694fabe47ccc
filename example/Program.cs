// The start: does the phone's part. It launches the app and prints its pages and the keys its list
// shows, then opens the keyboard on a text field of another app, taps each label given (long:LABEL
// is a long press) and prints the field's text.
using System;
using System.Collections;
using System.Linq;
using Math_Keyboard.Public;
using Xamarin.Forms;

Phone.Install(typeof(Math_Keyboard.Droid.MainActivity).Assembly);
Phone.Launch();

var stack = Application.Current.MainPage.Navigation.NavigationStack;
Console.WriteLine("Pages: " + string.Join(" > ", stack.Select(page => page.Title)));
foreach (Keyname key in (IEnumerable)((ListView)((ContentPage)stack[0]).Content).ItemsSource)
    Console.WriteLine($"Key: {key.Label} = {key.Commitment}");

var field = Phone.OpenField("com.example.notes");
foreach (var label in args)
    if (!(label.StartsWith("long:") ? Phone.LongPress(label[5..]) : Phone.Tap(label)))
        Console.WriteLine($"No key {label} on the keyboard: skipped");
Console.WriteLine($"Field: {field.Text}");
