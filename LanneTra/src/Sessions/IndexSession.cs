/*
 * When started, the session runs OnBeforeStart and then hands the root storage nodes and option
 * bytes to its connection's index processor.
 */
using System;
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using UtilsLib;
using LanneTra.NodesLogic;

namespace LanneTra.Sessions
{
	public class IndexSession : BaseSession
	{
		private Connection connection;

		public IndexSession(Connection connection)
			: base(connection.SessionManager)
		{
			this.connection = connection;
		}

		public void Start(List<StorageNode> rootNodes, Byte[] options)
		{
			OnBeforeStart();
			connection.IndexProcessor.IndexByStorages(this, rootNodes, options);
		}
	}
}
