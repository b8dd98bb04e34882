/*
 * Connects managed code to the P2CNative library and owns every connection made through it. Init
 * hands managed callbacks to native code and then builds the local connection. GetConnection
 * returns that shared local connection for local addresses, and otherwise reuses or creates a
 * remote connection keyed by address and port. Native notifications find their Connection by
 * native pointer in connectionsMap, always locking connections before connectionsMap. Close-type
 * notifications first unregister the connection, then run its handler, then dispose it on a pool
 * thread. Dispose tears everything down and calls the global uninit only if Init got far enough to
 * register callbacks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using dorlafen.Interfaces;

namespace LanneTra.NativeWrappers
{
	public class ConnectionManager : IDisposable
	{
		public delegate void LogDelegate(string message, string category);
		public delegate void ErrorDelegate(string message);

		public event LogDelegate Log;
		public event ErrorDelegate Error;
		public event ReconnectionErrorDelegate ReconnectionError;
		public event UseLocalConnectionDelegate UseLocalConnection;

		delegate void InternalLogDelegate(IntPtr message, IntPtr category);
		delegate void InternalErrorDelegate(IntPtr message);
		delegate void InternalExceptionDelegate(IntPtr ptrEx);
		delegate void InternalConnectionDelegate(IntPtr conPtr);
		delegate void InternalNotifyDelegate(IntPtr conPtr, uint id);

		/// <summary>
		/// These delegate instances are kept in fields so they stay reachable while native code
		/// holds function pointers to them. If one were collected, a later native callback would
		/// jump into a freed thunk.
		/// </summary>
		private InternalLogDelegate internalLogCallback;
		private InternalErrorDelegate internalErrorCallback;
		private InternalExceptionDelegate internalExceptionCallback;

		private InternalConnectionDelegate internalOnConnected;
		private InternalConnectionDelegate internalOnDisconnected;
		private InternalNotifyDelegate internalOnCreateSession;
		private InternalNotifyDelegate internalOnCloseSession;
		private InternalNotifyDelegate internalOnNewAgentNotify;
		private InternalNotifyDelegate internalOnDestroyAgentNotify;
		/// <summary>
		/// Set only after both native registration calls return, so a throw from the P2cGlobalInit
		/// dispatch leaves it false. Dispose then skips P2cGlobalUninit.
		/// </summary>
		private bool callbacksInitilized = false;

		private string appInstanceMutexName;
		private bool useSeparateProcess;

		private List<Connection> connections = new List<Connection>();
		/// <summary>
		/// Keyed by each connection's native Self pointer, which is the conPtr that native
		/// callbacks pass back. It must stay in step with connections, and both are locked in that
		/// order.
		/// </summary>
		Dictionary<IntPtr, Connection> connectionsMap = new Dictionary<IntPtr, Connection>();
		private Connection localConnection = null;

		DongleFailDelegate dongleFailCallback;
		DongleForceCloseDelegate dongleForceCloseCallback;
		DongleForceCloseDelegate dongleFoundCallback;
		
		private string pluginsPath;
		private int priorityPoolSize;
		private int workPoolSize;

		/// <summary>
		/// Guards reads and writes of localConnection, which is null before Init and after Dispose.
		/// </summary>
		private object syncLocalConnection = new object();

		public ConnectionManager(
			string appInstanceMutexName,
			bool useSeparateProcess,
			DongleFailDelegate dongleFailCallback,
			DongleForceCloseDelegate dongleForceCloseCallback,
			DongleForceCloseDelegate dongleFoundCallback)
		{
			this.appInstanceMutexName = appInstanceMutexName;
			this.useSeparateProcess = useSeparateProcess;

			// Each delegate is created once here and reused by Init, so the objects registered
			// with native code are the ones held in the fields.
			internalLogCallback = this.OnInternalLog;
			internalErrorCallback = this.OnInternalError;
			internalExceptionCallback = this.OnInternalException;
			internalOnConnected = this.OnInternalConnected;
			internalOnDisconnected = this.OnInternalDisconnected;
			internalOnCreateSession = this.OnInternalCreateSession;
			internalOnCloseSession = this.OnInternalCloseSession;
			internalOnNewAgentNotify = this.OnInternalNewAgentNotify;
			internalOnDestroyAgentNotify = this.OnInternalDestroyAgentNotify;

			this.dongleFailCallback = dongleFailCallback;
			this.dongleForceCloseCallback = dongleForceCloseCallback;
			this.dongleFoundCallback = dongleFoundCallback;
		}

		/// <summary>
		/// Native strings are read as UTF-16. Anything thrown by subscribers goes to
		/// OnProcessException instead of unwinding into the native caller.
		/// </summary>
		void OnInternalLog(IntPtr message, IntPtr category)
		{
			try
			{
				if (Log != null)
				{
					Log(Marshal.PtrToStringUni(message), Marshal.PtrToStringUni(category));
				}
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}
		void OnInternalError(IntPtr message)
		{
			try
			{
				if (Error != null)
				{
					Error(Marshal.PtrToStringUni(message));
				}
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}
		/// <summary>
		/// The native exception pointer goes through BaseNativeException.Dispatch, and whatever it
		/// throws is reported rather than rethrown into native code.
		/// </summary>
		void OnInternalException(IntPtr ptrEx)
		{
			try
			{
				BaseNativeException.Dispatch(ptrEx);
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}
		/// <summary>
		/// A pointer not present in the map, for example one whose connection was already removed,
		/// is silently ignored.
		/// </summary>
		void OnInternalConnected(IntPtr conPtr)
		{
			try
			{
				lock (connections)
				{
					lock (connectionsMap)
					{
						Connection con = null;
						if (connectionsMap.TryGetValue(conPtr, out con))
						{
							con.OnConnected();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}
		/// <summary>
		/// Disconnection counts as a close. OnConnectionClosed removes the connection before it
		/// calls con.OnDisconnected, and only then schedules disposal.
		/// </summary>
		void OnInternalDisconnected(IntPtr conPtr)
		{
			try
			{
				lock (connections)
				{
					lock (connectionsMap)
					{
						Connection con = null;
						if (connectionsMap.TryGetValue(conPtr, out con))
						{
							OnConnectionClosed(con, con.OnDisconnected);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}
		void OnInternalCreateSession(IntPtr conPtr, uint id)
		{
			try
			{
				lock (connections)
				{
					lock (connectionsMap)
					{
						Connection con = null;
						if (connectionsMap.TryGetValue(conPtr, out con))
						{
							con.OnCreateSession(id);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}
		void OnInternalCloseSession(IntPtr conPtr, uint id)
		{
			try
			{
				// The handler call is wrapped in a ThreadStart so that OnConnectionClosed can
				// unregister the connection before the session-close handler runs.
				ThreadStart action = null;
				lock (connections)
				{
					lock (connectionsMap)
					{
						Connection con = null;
						if (connectionsMap.TryGetValue(conPtr, out con))
						{
							OnConnectionClosed(con, action = delegate() { con.OnCloseSession(id); });
						}
					}
				}
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}
		void OnInternalNewAgentNotify(IntPtr conPtr, uint id)
		{
			try
			{
				lock (connections)
				{
					lock (connectionsMap)
					{
						Connection con = null;
						if (connectionsMap.TryGetValue(conPtr, out con))
						{
							con.OnNewAgentNotify(id);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}
		void OnInternalDestroyAgentNotify(IntPtr conPtr, uint id)
		{
			try
			{
				// An agent-destroy notification is treated like a close, with the same remove,
				// handle, then dispose order as OnInternalCloseSession.
				ThreadStart action = null;
				lock (connections)
				{
					lock (connectionsMap)
					{
						Connection con = null;
						if (connectionsMap.TryGetValue(conPtr, out con))
						{
							OnConnectionClosed(con, action = delegate() { con.OnDestroyAgentNotify(id); });
						}
					}
				}
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}
		/// <summary>
		/// Must run before GetConnection is called with a local address, because localConnection is
		/// null until the end of this method and IncRefCounter would throw. The native global init
		/// comes first and its result goes through Dispatch, then the connection callbacks are
		/// registered, then the local connection is built from the stored pool settings.
		/// </summary>
		public void Init(string pluginsPath, int priorityPoolSize, int workPoolSize)
		{
			BaseNativeException.Dispatch(P2cGlobalInit(
				internalLogCallback,
				internalErrorCallback,
				internalExceptionCallback,
				dongleFailCallback,
				dongleForceCloseCallback,
				dongleFoundCallback));
			RegisterConnectionCallbacks(
				internalOnConnected,
				internalOnDisconnected,
				internalOnCreateSession,
				internalOnCloseSession,
				internalOnNewAgentNotify,
				internalOnDestroyAgentNotify);
			callbacksInitilized = true;

			this.pluginsPath = pluginsPath;
			this.priorityPoolSize = priorityPoolSize;
			this.workPoolSize = workPoolSize;
			localConnection = new LocalConnection(
				this,
				pluginsPath,
				appInstanceMutexName,
				priorityPoolSize,
				workPoolSize);
		}
		/// <summary>
		/// Registers the new connection in both the list and the map. Dictionary.Add throws if
		/// another connection already uses the same Self pointer.
		/// </summary>
		private Connection CreateConnection(string address, int port)
		{
			Connection newConnection = new RemoteConnection(this, address, port);
			lock (connections)
			{
				connections.Add(newConnection);
				lock (connectionsMap)
				{
					connectionsMap.Add(newConnection.Self, newConnection);
				}
				return newConnection;
			}
		}

		/// <summary>
		/// Runs while the native callback already holds both locks. The locks taken in
		/// RemoveConnection re-enter on the same thread. Disposal goes through BeginInvoke, so
		/// Dispose runs on a pool thread instead of inside the callback and its locks.
		/// </summary>
		void OnConnectionClosed(Connection connection, ThreadStart action)
		{
			RemoveConnection(connection, connection.Self);
			if (action != null)
			{
				action();
			}
			new ConnectionDelegate(DestroyConnection).BeginInvoke(connection, null, null);
		}
		/// <summary>
		/// Takes connPtr separately from connection, so callers can pass a pointer directly rather
		/// than reading it from the connection.
		/// </summary>
		internal void RemoveConnection(Connection connection, IntPtr connPtr)
		{
			lock (connections)
			{
				connections.Remove(connection);
				lock (connectionsMap)
				{
					connectionsMap.Remove(connPtr);
				}
			}
		}
		/// <summary>
		/// Runs on a pool thread, so an exception from Dispose is reported through
		/// OnProcessException instead of being lost.
		/// </summary>
		private void DestroyConnection(Connection connection)
		{
			try
			{
				connection.Dispose();
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}

		public Connection GetConnection(string address, int port)
		{
			Connection conn = null;

			if (address == "" || address == "local" || address == "localhost" || address == "127.0.0.1")
			{
				lock (syncLocalConnection)
				{
					localConnection.IncRefCounter();
					conn = localConnection;
				}

				return conn;
			}


			string convertedAddress;
			string ipAddress;

			convertedAddress = "";
			ipAddress = "";
			Connection.GetUintAddr(address, ref convertedAddress, ref ipAddress);
			lock (connections)
			{
				// The loop walks a copy so that dead connections can be removed from the real list
				// mid-iteration without invalidating the enumerator. Only live ones are matched.
				foreach (Connection connection in new List<Connection>(connections))
				{
					if (!connection.IsAlive)
					{
						RemoveConnection(connection, connection.Self);
					}
					else if (connection.IpAddress == convertedAddress && connection.Port == port)
					{
						connection.IncRefCounter();
						return connection;
					}
				}
			}
			// Reached when no live connection matched. CreateConnection takes its own locks after
			// the lock above has been released.
			return CreateConnection(address, port);
		}


		/// <summary>
		/// Clears agent sessions on every remote connection first and then on the local one. Each
		/// step runs under its own lock.
		/// </summary>
		public void ClearAllSession()
		{
			lock (connections)
			{
				foreach (Connection connection in connections)
				{
					connection.SessionManager.ClearAgentSessions();
				}
			}
			lock (syncLocalConnection)
			{
				if (localConnection != null)
				{
					localConnection.SessionManager.ClearAgentSessions();
				}
			}
		}

		/// <summary>
		/// Same order as ClearAllSession: each registered remote connection frees its local system
		/// node first, then the local connection does.
		/// </summary>
		internal void FreeFreeLocalSystemNodes()
		{
			lock (connections)
			{
				foreach (Connection connection in connections)
				{
					connection.FreeLocalSystemNode();
				}
			}
			lock (syncLocalConnection)
			{
				if (localConnection != null)
				{
					localConnection.FreeLocalSystemNode();
				}
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Read and written only under lock(this) in Dispose, so the second and later calls,
		/// including the one from the finalizer, do nothing.
		/// </summary>
		bool disposed = false;
		public void Dispose()
		{
			lock (this)
			{
				if (!disposed)
				{
					disposed = true;
					// The list is copied and cleared under its lock, and the connections are then
					// disposed outside that lock, so their Dispose is not called while connections
					// is held.
					List<Connection> allConnections = new List<Connection>();
					lock (connections)
					{
						allConnections.AddRange(connections);
						connections.Clear();
					}
					foreach (Connection connection in allConnections)
					{
						connection.Dispose(true);
					}
					lock (syncLocalConnection)
					{
						if (localConnection != null)
						{
							// Only a PipeConnection has the model's disconnect handler detached
							// before disposal.
							if (localConnection is PipeConnection)
							{
								localConnection.Disconnected -= Model.Model.MainModel.OnPipeConnectionDisconnected;
							}
							localConnection.Dispose(true);
							localConnection = null;
						}	
					}
					// Uninit runs last, after every managed connection has been disposed, and only
					// if Init registered the callbacks.
					if (callbacksInitilized)
					{
						BaseNativeException.Dispatch(P2cGlobalUninit());
					}
				}
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Routes finalization through the same Dispose, whose disposed flag stops the teardown
		/// from running twice.
		/// </summary>
		~ConnectionManager()
		{
			Dispose();
		}

		#endregion

		#region LanneTra wrapper for P2Native calls
		/// <summary>
		/// Both global calls return a pointer that callers pass to BaseNativeException.Dispatch.
		/// </summary>
		[DllImport("P2CNative")]
		private static extern IntPtr P2cGlobalInit(
			InternalLogDelegate logCallback,
			InternalErrorDelegate errorCallback,
			InternalExceptionDelegate exceptionCallback,
			DongleFailDelegate dongleFailCallback,
			DongleForceCloseDelegate dongleForceCloseCallback,
			DongleForceCloseDelegate dongleFoundCallback);

		[DllImport("P2CNative")]
		private static extern IntPtr P2cGlobalUninit();

		[DllImport("P2CNative")]
		private static extern void RegisterConnectionCallbacks(
			InternalConnectionDelegate onConnected,
			InternalConnectionDelegate onDisconnected,
			InternalNotifyDelegate onCreateSession,
			InternalNotifyDelegate onCloseSession,
			InternalNotifyDelegate onNewAgentNotify,
			InternalNotifyDelegate onDestroyAgentNotify);

		#endregion

		/// <summary>
		/// Returns a fresh copy on each read, so callers can enumerate it while connections are
		/// added or removed.
		/// </summary>
		public IEnumerable<Connection> Connections
		{
			get
			{
				return new List<Connection>(connections);
			}
		}

		/// <summary>
		/// Read under syncLocalConnection. It is null before Init and after Dispose.
		/// </summary>
		public Connection LocalConnection
		{
			get
			{
				lock (syncLocalConnection)
				{
					return localConnection;
				}
			}
		}
	}
}
