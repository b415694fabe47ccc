// The phone: a stand-in for what Android and its user do around the app (not an Android type).
// It holds the installed app, launches activities, binds services, opens the keyboard on a text
// field of another app and taps its keys, and answers alerts as the caller set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.InputMethodServices;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

public static class Phone
{
    static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
    static readonly XElement manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));
    static Assembly app;
    static Keyboard popup;

    internal static readonly InputMethodManager InputMethods = new();
    internal static string Package => (string)manifest.Attribute("package");
    internal static string VersionName => (string)manifest.Attribute(android + "versionName");
    internal static string VersionCode => (string)manifest.Attribute(android + "versionCode");

    /// <summary>The answer the user gives to the next alerts: true for the accept button.</summary>
    public static bool AlertAnswer { get; set; }
    /// <summary>The activity on top.</summary>
    public static Activity Activity { get; private set; }
    /// <summary>The running keyboard, and the text field it types in.</summary>
    public static InputMethodService InputMethod { get; private set; }
    public static TextField Field { get; private set; }
    public static Dictionary<IServiceConnection, Service> Bindings { get; } = new();

    public static void Install(Assembly application) => app = application;

    /// <summary>The context of an app on the phone.</summary>
    public static Context ContextOf(string packageName) => new ContextWrapper { packageName = packageName };

    /// <summary>The user starts the app: its MainLauncher activity.</summary>
    public static Activity Launch() => Launch(app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));

    static Activity Launch(Type type)
    {
        Console.WriteLine($"Launched {type.Name}");
        Activity = (Activity)Activator.CreateInstance(type);
        Activity.OnCreate(null);
        return Activity;
    }

    internal static void Start(Intent intent)
    {
        if (intent.Action != "android.settings.INPUT_METHOD_SETTINGS")
        {
            Launch(intent.type);
            return;
        }
        // The user enables this app's keyboard in the system settings, then comes back.
        Activity.OnPause();
        if (!InputMethods.EnabledInputMethodList.Any(ime => ime.PackageName == Package))
            InputMethods.EnabledInputMethodList.Add(new InputMethodInfo(Package));
        Activity.OnResume();
    }

    internal static bool Bind(Intent intent, IServiceConnection connection)
    {
        var component = intent.Component;
        var type = component?.PackageName != Package ? null :
            app.GetTypes().SingleOrDefault(t => t.GetCustomAttribute<ServiceAttribute>()?.Name == component.ClassName);
        if (type is null) return false;
        var service = Bindings.Values.FirstOrDefault(s => s.GetType() == type);
        if (service is null)
        {
            service = (Service)Activator.CreateInstance(type);
            service.OnCreate();
        }
        Bindings[connection] = service;
        connection.OnServiceConnected(component, service.OnBind(intent));
        return true;
    }

    internal static void Unbind(IServiceConnection connection)
    {
        if (!Bindings.Remove(connection, out var service)) throw new ArgumentException("Service not registered");
        if (Bindings.ContainsValue(service)) return;
        service.OnUnbind(null);
        service.OnDestroy();
    }

    /// <summary>A text field of the app named gets the focus: the phone starts the keyboard on it.</summary>
    public static TextField OpenField(string packageName, string text = "")
    {
        CloseKeyboard();
        var type = app.GetTypes().Single(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("android.view.InputMethod")));
        InputMethod = (InputMethodService)Activator.CreateInstance(type);
        InputMethod.OnCreate();
        InputMethod.SetInputView(InputMethod.OnCreateInputView());
        InputMethod.CurrentInputConnection = Field = new TextField { Text = text, SelectionStart = text.Length, SelectionEnd = text.Length };
        InputMethod.CurrentInputEditorInfo = new EditorInfo { PackageName = packageName };
        InputMethod.OnStartInputView(InputMethod.CurrentInputEditorInfo, false);
        return Field;
    }

    /// <summary>The user switches to another keyboard: the OS destroys this one.</summary>
    public static void CloseKeyboard()
    {
        InputMethod?.OnDestroy();
        InputMethod = null;
        popup = null;
    }

    static KeyboardView View => (KeyboardView)InputMethod.InputView;

    /// <summary>The keys shown: those of the popup keyboard while it is open.</summary>
    public static IList<Keyboard.Key> Keys => (popup ?? View.Keyboard).Keys;

    static Keyboard.Key KeyLabelled(string label) => Keys.FirstOrDefault(key => $"{key.Label}" == label);

    /// <summary>A tap on the key with this label, as Android's KeyboardView handles it; false if none is shown.</summary>
    public static bool Tap(string label)
    {
        var key = KeyLabelled(label);
        popup = null;
        if (key is null) return false;
        var listener = View.OnKeyboardActionListener;
        var code = (Keycode)key.Codes[0];
        listener.OnPress(code);
        if (key.Text is not null) listener.OnText(key.Text);
        else listener.OnKey(code, key.Codes.Select(c => (Keycode)c).ToArray());
        listener.OnRelease(code);
        return true;
    }

    /// <summary>A long press on the key with this label opens its popup keyboard, if it has one.</summary>
    public static bool LongPress(string label)
    {
        var name = KeyLabelled(label)?.Popup;
        popup = name is null ? null : new Keyboard(Android.Views.Resources.Read("xml", name));
        return popup is not null;
    }

    /// <summary>A text field: its text, and the selection (the cursor where start and end meet).</summary>
    public sealed class TextField : Java.Lang.Object, IInputConnection
    {
        public string Text { get; set; }
        public int SelectionStart { get; set; }
        public int SelectionEnd { get; set; }

        public bool CommitText(ICharSequence text, int newCursorPosition)
        {
            Text = Text[..SelectionStart] + text + Text[SelectionEnd..];
            SelectionStart = SelectionEnd = SelectionStart + $"{text}".Length;
            return true;
        }

        public bool DeleteSurroundingText(int beforeLength, int afterLength)
        {
            var from = System.Math.Max(SelectionStart - beforeLength, 0);
            Text = Text[..from] + Text[SelectionStart..SelectionEnd] + Text[System.Math.Min(SelectionEnd + afterLength, Text.Length)..];
            (SelectionStart, SelectionEnd) = (from, from + SelectionEnd - SelectionStart);
            return true;
        }

        public ICharSequence GetSelectedText(int flags) =>
            SelectionStart == SelectionEnd ? null : new Java.Lang.String(Text[SelectionStart..SelectionEnd]);
    }
}
