// Stand-in for Mono.Android: the Android types that the app calls (contexts, activities, services,
// intents, messages, toasts, Base64), each handing on to the phone (../Phone.cs) for what the OS does.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Java.Lang;

namespace Android.Content
{
    public enum Bind { AutoCreate = 1 }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        internal string packageName = Phone.Package;

        public string PackageName => packageName;
        public Context ApplicationContext => Phone.ContextOf(packageName);
        public AssetManager Assets => new();

        /// <summary>
        /// Any name other than input_method gives null here, where Android also hands back its
        /// other system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == InputMethodService ? Phone.InputMethods : null;
        public void StartActivity(Intent intent) => Phone.Start(intent);
        public bool BindService(Intent service, IServiceConnection conn, Bind flags) => Phone.Bind(service, conn);
        public void UnbindService(IServiceConnection conn) => Phone.Unbind(conn);
    }

    public class ContextWrapper : Context { }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        internal Type type;

        public Intent() { }
        public Intent(string action) => Action = action;
        /// <summary>
        /// The context is ignored and Component stays null here, while Android's Intent(Context,
        /// Class) sets the component to that class.
        /// </summary>
        public Intent(Context packageContext, Type type) => this.type = type;

        public string Action { get; }
        public ComponentName Component { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }
}

namespace Android.Content.Res
{
    /// <summary>Opens the app's Assets/ folder, copied beside the program.</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Permission { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) => Name = name;
        public string Name { get; }
        public string Resource { get; set; }
    }

    public class Activity : ContextWrapper
    {
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnResume() { }

        /// <summary>
        /// The request code is ignored and no result ever comes back, unlike Android, which reports
        /// one to OnActivityResult.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Phone.Start(intent);
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual IBinder OnBind(Intent intent) => null;
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnDestroy() { }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { P = 28, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always API 33 here, unlike Android, which reports the device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new();

        public void PutStringArray(string key, string[] value) => values[key] = value;
        public string[] GetStringArray(string key) => values.GetValueOrDefault(key) as string[];
    }

    public interface IBinder { }

    sealed class HandlerBinder : Java.Lang.Object, IBinder
    {
        internal Handler Handler;
    }

    public class Handler : Java.Lang.Object
    {
        public virtual void HandleMessage(Message msg) { }
    }

    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public Bundle Data { get; set; }
        public Messenger ReplyTo { get; set; }

        /// <summary>
        /// The handler is ignored here, whereas Android sets it as the message's target.
        /// </summary>
        public static Message Obtain(Handler h, int what) => new() { What = what };
    }

    /// <summary>Delivers a message straight to its handler.</summary>
    public sealed class Messenger : Java.Lang.Object
    {
        readonly Handler handler;

        public Messenger(Handler target) => handler = target;
        public Messenger(IBinder target) => handler = ((HandlerBinder)target).Handler;

        public IBinder Binder => new HandlerBinder { Handler = handler };

        /// <summary>
        /// Calls the handler at once on the caller's thread, where Android queues the message for
        /// the handler's looper.
        /// </summary>
        public void Send(Message message) => handler.HandleMessage(message);
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>Library ids need no update: the app's Resource class holds them all.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public static bool IsEmpty(ICharSequence str) => str is null || str.Length() == 0;
    }
}

namespace Android.Util
{
    public enum Base64Flags { Default = 0 }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    /// <summary>A toast is printed.</summary>
    public sealed class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) => this.text = text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
        public void Show() => Console.WriteLine($"Toast: {text}");
    }
}
