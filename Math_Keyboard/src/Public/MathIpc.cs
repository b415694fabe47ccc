using Android.Content;
using Android.OS;
using System;
using System.Linq;

namespace Math_Keyboard.Public
{
    /// <summary>
    /// The member order sets the integer codes sent as What, so these values must match what the
    /// service expects.
    /// </summary>
    public enum MathIpcCommand
    {
        GetVersion,

        ClearExtendedKeynames,
        AddKeyNames,
        /// <summary>Clears the extended key names, then adds the payload's pairs as AddKeyNames does.</summary>
        AddKeyTexts,
    }

    public class MathIpcClient
    {
        private readonly Context context;
        private readonly ServiceConnection serviceConnection = new ServiceConnection();
        private bool bound;

        /// <summary>
        /// Create a new math IPC client assigned to the provided context.
        /// </summary>
        /// <param name="context">The context to create this client in.</param>
        public MathIpcClient(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Binds to the MathIpcService, starting the service in the background if it is not already running.
        /// </summary>
        /// <returns>Returns true if the service was successfully bound, false otherwise.</returns>
        public bool Bind()
        {
            Intent intent = new Intent().SetComponent(new ComponentName("com.teldedor.math_keyboard", "com.teldedor.MathIpcService"));
            return bound = context.BindService(intent, serviceConnection, Android.Content.Bind.AutoCreate);
        }

        /// <summary>
        /// Sends a parcelable command to the service.
        /// <seealso cref="MathIpcCommand"/>
        /// </summary>
        /// <param name="command">The command to send, can be valid <see cref="MathIpcCommand"/></param>
        /// <param name="data">The data to send with the payload.</param>
        /// <param name="onReply">When specified, will return the reply string array via the specified callback function.
        /// Make sure the parsing of strings is done on the UI thread, because the reply occurs on... who knows which thread.</param>
        [Obsolete]
        public void Send(string command, string[] data = null, Action<string[]> onReply = null)
        {
            // Enum.Parse throws for a name that is not a MathIpcCommand member, so an unknown
            // command fails here before any send is attempted; the enum value becomes the
            // message's What code.
            Message msg = Message.Obtain(null, (int)Enum.Parse(typeof(MathIpcCommand), command));
            msg.Data = new Bundle();
            msg.Data.PutStringArray("Payload", data);
            // Each send gets its own handler, so a reply reaches the onReply passed with that
            // particular call.
            msg.ReplyTo = new Messenger(new ClientHandler(onReply));

            // Messenger is null until OnServiceConnected runs, and calling Send before then
            // throws; the empty catch drops that message without any notice.
            try
            {
                serviceConnection.Messenger.Send(msg);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unbinds from the active service.
        /// </summary>
        public void Unbind()
        {
            // Unbinds while a Bind succeeded and is not yet unbound, connected or not; otherwise
            // this does nothing.
            if (bound)
            {
                context.UnbindService(serviceConnection);
                bound = false;
            }
        }

        /// <summary>
        /// Holds the service messenger and clears it on disconnect, on binding death, and on a null
        /// binding, so that Send can tell when no service is reachable.
        /// </summary>
        private class ServiceConnection : Java.Lang.Object, IServiceConnection
        {
            public Messenger Messenger { get; private set; }

            public void OnServiceConnected(ComponentName name, IBinder binder)
            {
                Messenger = new Messenger(binder);
            }

            public void OnServiceDisconnected(ComponentName name)
            {
                Messenger = null;
            }

            public virtual void OnBindingDied(ComponentName name)
            {
                Messenger = null;
            }

            public virtual void OnNullBinding(ComponentName name)
            {
                Messenger = null;
            }
        }

        private class ClientHandler : Handler
        {
            private readonly Action<string[]> onReply;

            [Obsolete]
            public ClientHandler(Action<string[]> onReply)
            {
                this.onReply = onReply;
            }

            public override void HandleMessage(Message inMessage)
            {
                // Only GetVersion replies are passed to onReply; every other reply goes to the
                // base handler.
                if (inMessage.What == (int)MathIpcCommand.GetVersion)
                {
                    onReply?.Invoke(inMessage.Data.GetStringArray("Payload"));
                    return;
                }
                
                base.HandleMessage(inMessage);
            }
        }
    }
}
