/*
 * Node for one Firefox cache record. A "file_is_missing" stream from the storage is kept as a
 * local flag that stops the node acting as a container. Two server time properties are reformatted
 * from RFC 1123 text. The record's "response_head" stream is read on first request and cached as
 * the text info.
 */
using System;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;
using System.Windows.Forms;
using System.Diagnostics;
using dorlafen.Interfaces;
using UtilsLib.Generic;
using System.Globalization;

namespace LanneTra.Nodes.Storage.Firefox
{
	[NodeType("Firefox")]
	[NodeType("FirefoxCache")]
	public class FirefoxCacheRecordNode : DetectingFileNode, ITextInfoNode
	{
		public class FirefoxCacheRecordNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new FirefoxCacheRecordNode(parent, storage);
			}

			#endregion
		}

		public FirefoxCacheRecordNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}

		internal override string PropertyResourcePrefics
		{
			get { return "Properties.Firefox."; }
		}

		internal override string DefaultPropertyCategory
		{
			get { return resourceManager.GetHeader("Properties.Category.FirefoxCache"); }
		}

		private bool isMissing = false;

		protected override void ProcessStream(IStreamValue stream)
		{
			// This stream is handled here and not passed to base. Its Value is cast to bool.
			if (stream.Name == "file_is_missing")
			{
				isMissing = (bool)stream.Value;
			}
			else
				base.ProcessStream(stream);
		}

		protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			// The "r" format expects RFC 1123 text. On any failure the error is logged and the raw
			// value is kept, so the property still appears. Both paths go through
			// CreatePropertySpecDirect instead of base.CreatePropertySpec.
			if (propertyName == "server_time" || propertyName == "server_last_modified")
			{
				object stringVal = val;
				try
				{
					//Wed, 21 Oct 2009 12:23:11 GMT
					DateTime srvTime = DateTime.ParseExact(val.ToString(), "r", null);
					stringVal = new DateTimeCaster(srvTime).ToString();
				}
				catch (Exception ex)
				{
					fileListener.WriteLine(new Exception(string.Format("Not valid time string : {0}",val),ex));
				}
				return CreatePropertySpecDirect(propertyName, category, stringVal);
			}
			else
				return base.CreatePropertySpec(propertyName, category, val);
		}

		public override bool IsContainer
		{
			get
			{
				// A missing file overrides whatever base would report.
				if (isMissing)
					return false;
				else
					return base.IsContainer;
			}
		}

		public override bool NeedExtensionCheck()
		{
			return false;
		}

		public bool IsMissing
		{
			get { return isMissing; }
		}

		#region ITextInfoNode Members

		/// <summary>
		/// Wrapped in ObjectRef so there is one fixed object to lock while the string inside it
		/// changes. Null means not loaded yet.
		/// </summary>
		ObjectRef<string> responseHead = new ObjectRef<string>(null);

		public string TextInfo
		{
			get 
			{
				lock (responseHead)
				{
					// Loaded only once. A native failure caches "", so later reads do not retry.
					// Other exception types propagate and leave null, so the next read tries
					// again.
					if (responseHead.Value == null)
					{
						try
						{
							using (StreamWrapper stream = this.Storage.OpenStream("response_head"))
								responseHead.Value = (string)stream.Value;
						}
						catch (BaseNativeException ex)
						{
							Trace.WriteLine(ex);
							responseHead.Value = "";
						}
					}
				}
				return responseHead.Value;
			}
		}

		#endregion
	}
}
