// Stand-in for Mono.Android's input method types: InputMethodService, Keyboard and KeyboardView,
// views, the input method manager and the text field's connection. Keyboards and layouts are read
// from the app's Resources folder, copied beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Views
{
    public enum Keycode { E = 33, ShiftRight = 60, Space = 62, Del = 67, PageUp = 92, PageDown = 93, SwitchCharset = 95, NumpadEnter = 160, Settings = 176 }

    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;
        public Context Context { get; }
    }

    public abstract class ViewGroup : View
    {
        protected ViewGroup(Context context) : base(context) { }
    }

    public sealed class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        internal LayoutInflater(Context context) => this.context = context;

        /// <summary>Makes the view that the layout's root element names, such as android.inputmethodservice.KeyboardView.</summary>
        public View Inflate(int resource, ViewGroup root)
        {
            var name = Resources.Read(context, "Layout", resource).Root.Name.LocalName.Split('.').Last();
            // The root is ignored and the view is not attached to it, unlike Android, which adds
            // the view to a given root and returns the root.
            var type = typeof(View).Assembly.GetTypes().Single(t => t.Name == name && typeof(View).IsAssignableFrom(t));
            return (View)Activator.CreateInstance(type, context);
        }
    }

    /// <summary>Finds a resource id's name among the constants of the app's Resource class, and reads its file.</summary>
    static class Resources
    {
        internal static XDocument Read(Context context, string kind, int id)
        {
            var ids = context.GetType().Assembly.GetTypes().Single(t => t.Name == "Resource").GetNestedType(kind);
            return Read(kind.ToLowerInvariant(), ids.GetFields().Single(f => f.IsLiteral && (int)f.GetRawConstantValue() == id).Name);
        }

        internal static XDocument Read(string folder, string name) =>
            XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", folder, name + ".xml"));
    }
}

namespace Android.Views.InputMethods
{
    public sealed class EditorInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }

    public interface IInputConnection
    {
        bool CommitText(ICharSequence text, int newCursorPosition);
        bool DeleteSurroundingText(int beforeLength, int afterLength);
        ICharSequence GetSelectedText(int flags);
    }

    public static class InputConnectionExtensions
    {
        public static bool CommitText(this IInputConnection connection, string text, int newCursorPosition) =>
            connection.CommitText(new Java.Lang.String(text), newCursorPosition);
    }

    public sealed class InputMethodInfo : Java.Lang.Object
    {
        internal InputMethodInfo(string packageName) => PackageName = packageName;
        public string PackageName { get; }
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        public IList<InputMethodInfo> EnabledInputMethodList { get; } = new List<InputMethodInfo>();

        /// <summary>The user chooses this app's keyboard among the enabled ones.</summary>
        public void ShowInputMethodPicker() => Console.WriteLine("Input method picker: " +
            (EnabledInputMethodList.Any(ime => ime.PackageName == Phone.Package) ? $"{Phone.Package} chosen" : "nothing enabled to choose"));
    }
}

namespace Android.InputMethodServices
{
    public class InputMethodService : Service
    {
        public IInputConnection CurrentInputConnection { get; internal set; }
        public EditorInfo CurrentInputEditorInfo { get; internal set; }
        public LayoutInflater LayoutInflater => new(this);
        internal View InputView { get; private set; }

        public virtual View OnCreateInputView() => null;
        public virtual void OnStartInputView(EditorInfo info, bool restarting) { }
        public void SetInputView(View view) => InputView = view;
    }

    /// <summary>Reads each Key of Android's keyboard XML in document order.</summary>
    public class Keyboard : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public Keyboard(Context context, int xmlLayoutResId) : this(Views.Resources.Read(context, "Xml", xmlLayoutResId)) { }

        /// <summary>
        /// Only codes, keyLabel, keyOutputText and popupKeyboard are read, and a Key without
        /// android:codes throws here, whereas Android takes the first character of its label as the
        /// code.
        /// </summary>
        internal Keyboard(XDocument xml) => Keys = xml.Descendants("Key").Select(key => new Key
        {
            Codes = ((string)key.Attribute(android + "codes")).Split(',').Select(int.Parse).ToArray(),
            Label = Chars((string)key.Attribute(android + "keyLabel")),
            Text = Chars((string)key.Attribute(android + "keyOutputText")),
            Popup = ((string)key.Attribute(android + "popupKeyboard"))?.Replace("@xml/", ""),
        }).ToList();

        static ICharSequence Chars(string value) => value is null ? null : new Java.Lang.String(value);

        public IList<Key> Keys { get; }

        public class Key : Java.Lang.Object
        {
            public int[] Codes { get; set; }
            public ICharSequence Label { get; set; }
            public ICharSequence Text { get; set; }
            internal string Popup { get; init; }
        }
    }

    public class KeyboardView : View
    {
        public KeyboardView(Context context) : base(context) { }

        public Keyboard Keyboard { get; set; }
        public IOnKeyboardActionListener OnKeyboardActionListener { get; set; }

        public interface IOnKeyboardActionListener
        {
            void OnKey(Keycode primaryCode, Keycode[] keyCodes);
            void OnPress(Keycode primaryCode);
            void OnRelease(Keycode primaryCode);
            void OnText(ICharSequence text);
            void SwipeDown();
            void SwipeLeft();
            void SwipeRight();
            void SwipeUp();
        }
    }
}
