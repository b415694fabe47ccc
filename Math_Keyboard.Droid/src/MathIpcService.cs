/*
 * Runs an exported Android bound service that takes commands from other processes through a
 * Messenger and dispatches each message by its What code as a MathIpcCommand. A version request is
 * answered on the sender's ReplyTo messenger with the app version and build strings. The other
 * commands clear or fill the static MathImeService.ExtendedKeynames list, which this service
 * shares with the input method service.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;
using Math_Keyboard.Public;

namespace Math_Keyboard.Droid
{
    [Service(Exported = true, Name = "com.teldedor.MathIpcService")]
    class MathIpcService : Service
    {
        [Obsolete]
        private readonly Messenger messenger = new Messenger(new ServiceHandler());

        public override void OnCreate()
        {
            base.OnCreate();
        }

        [Obsolete]
        public override IBinder OnBind(Intent intent)
        {
            // Binding clients receive this Messenger's binder, so every message they send is
            // handled by ServiceHandler.HandleMessage.
            return messenger.Binder;
        }

        public override bool OnUnbind(Intent intent)
        {
            return base.OnUnbind(intent);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        [Obsolete]
        private class ServiceHandler : Handler
        {
            public override void HandleMessage(Message inMessage)
            {
                // Payload is read before the switch and may be null; only the key-name branches
                // use it, and they check for null.
                var data = inMessage.Data.GetStringArray("Payload");
                switch ((MathIpcCommand)inMessage.What)
                {
                    case MathIpcCommand.GetVersion:
                        // The reply carries the request's What code, so the client can match the
                        // answer to its request.
                        var msg = Message.Obtain(null, inMessage.What);
                        msg.Data = new Bundle();
                        msg.Data.PutStringArray("Payload", new String[] { AppInfo.VersionString, AppInfo.BuildString });
                        // Any exception while sending the reply, including a null ReplyTo, is
                        // dropped.
                        try
                        {
                            inMessage.ReplyTo.Send(msg);
                        }
                        catch { }
                        break;
                    case MathIpcCommand.ClearExtendedKeynames:
                        MathImeService.ExtendedKeynames.Clear();
                        break;
                    case MathIpcCommand.AddKeyNames:
                    case MathIpcCommand.AddKeyTexts:
                        // AddKeyTexts resets: the extended names are cleared before its pairs are added.
                        if ((MathIpcCommand)inMessage.What == MathIpcCommand.AddKeyTexts) MathImeService.ExtendedKeynames.Clear();
                        if (data != null)
                        {
                            // Elements are read as name/text pairs; with five elements, pairs
                            // start at 0 and 2, and element 4 is ignored.
                            for (int i = 0; i + 1 < data.Length; i += 2)
                            {
                                // A pair with a null on either side is skipped.
                                if (data[i] != null && data[i + 1] != null)
                                {
                                    MathImeService.ExtendedKeynames.Add(new Keyname(data[i], data[i + 1]));
                                }
                            }
                        }
                        break;
                    default:
                        // Unrecognised codes go to the base Handler.
                        base.HandleMessage(inMessage);
                        break;
                }
            }
        }
    }
}
