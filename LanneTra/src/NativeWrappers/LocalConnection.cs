using System;
using System.Runtime.InteropServices;
using UtilsLib.Native;
using System.IO;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// Represents local connection.
    /// </summary>
    /// <seealso cref="Connection"/>
    /// <remarks>
    /// Creation of the local connection protected by mutex. So, only one
    /// application instance can create it at least time.
    /// </remarks>
    public class LocalConnection: Connection
    {
        #region native imports

        [DllImport("P2CNative")]
        private extern static IntPtr CreateLocalConnection
            (
                [MarshalAs(UnmanagedType.LPWStr)]
                string pluginsPath,
                [MarshalAs(UnmanagedType.LPWStr)]
                string appInstanceMutexName,
                Int32 priorityPoolSize,
                Int32 workPoolSize,
                ref IntPtr self
            );

        [DllImport("P2CNative")]
        private extern static IntPtr DestroyLocalConnection(IntPtr self);

        #endregion

        /// <summary>
        /// Creates a local connection between service and current application.
        /// </summary>
        /// <param name="pluginsPath">Path to service plugins directory.</param>
        /// <param name="appInstanceMutexName">Mutex name to protect local connection creation from simultaneous
        /// creation with other application instance.</param>
        /// <param name="priorityPoolSize">Number of internal threads for processing low latency commands.</param>
        /// <param name="workPoolSize">Number of internal threads for processing long working commands.</param>
        /// <exception cref="BaseNativeException">On any native error.</exception>
        public LocalConnection
            (
                ConnectionManager   connectionManager,
                string              pluginsPath,
                string              appInstanceMutexName,
                Int32               priorityPoolSize,
                Int32               workPoolSize
            )
            : base(connectionManager,"local",0)
        {
            {
                // The current directory is changed around the native call and then restored, so it
                // stays the same for the rest of the process even if the call throws.
                String old = Directory.GetCurrentDirectory();
                try
                {
                    // Sets the current directory to the application base directory before the
                    // native call, so relative paths it uses resolve from there.
                    Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                    BaseNativeException.Dispatch
                    (
                        CreateLocalConnection
                        (
                            pluginsPath,
                            appInstanceMutexName,
                            priorityPoolSize,
                            workPoolSize,
                            ref self
                        )
                    );
                }
                finally
                {
                    Directory.SetCurrentDirectory(old);
                }
            }
            // Init runs only after the native connection has been created; if creation fails,
            // Dispatch throws and Init is never reached.
            Init();
        }

        /// <summary>
        /// Gets <see langword="true"/>.
        /// </summary>
        public override bool IsLocal
        {
            get { return true; }
        }

        protected override void Destroy(IntPtr destroyPtr)
        {
            // Errors during teardown are raised as exceptions, just as errors during creation are.
            BaseNativeException.Dispatch(DestroyLocalConnection(destroyPtr));
        }
    }
}
