/*
 * Opens a native connection to a remote host on top of the Connection base class. The constructor
 * resolves the address, picks a display name, creates the native object into self and then calls
 * Init. Destroy releases a handle through the matching native entry point.
 */
using System;
using System.Runtime.InteropServices;
using UtilsLib.Native;

namespace LanneTra.NativeWrappers
{
    public class RemoteConnection : Connection
    {
        [DllImport(Imports.P2CNative, EntryPoint = "Create_CP2cBaseConnection")]
        private static extern IntPtr Create_CP2cBaseConnection(UInt32 uiAddress, int Port, ref IntPtr self);

        [DllImport(Imports.P2CNative, EntryPoint = "Destroy_CP2cBaseConnection")]
        private static extern IntPtr Destroy_CP2cBaseConnection(IntPtr self);

        public RemoteConnection(ConnectionManager connectionManager, String address, int port)
            : base(connectionManager, address, port)
        {
            this.port = port;

            // GetUintAddr fills ipaddress and hostName by reference; the host name is used as the
            // display name, and the IP text is the fallback when the host name is empty.
            uiaddress = GetUintAddr(address, ref ipaddress, ref hostName);
            if (hostName != "")
            {
                name = hostName;
            }
            else
            {
                name = ipaddress;
            }
            try
            {
                BaseNativeException.Dispatch(Create_CP2cBaseConnection(uiaddress, this.port, ref this.self));
            }
            catch (StdNativeException ex)
            {
                // A native connection failure is rethrown with its message formatted with the IP
                // text and port; any other native error propagates unchanged, and in both cases
                // Init is never reached.
                if (ex.OriginalMessage == "RPC.ConnectionFailed")
                {
                    throw new P2CNativeException(String.Format(ex.Message, ipaddress, this.port));
                }
                else
                {
                    throw;
                }
            }
            Init();
        }

        protected override void Destroy(IntPtr destroyPtr)
        {
          BaseNativeException.Dispatch(Destroy_CP2cBaseConnection(destroyPtr));
        }
    }
}
