/*
 * Wraps one cache record from storage as a file node that also takes part in content detection.
 * The constructor probes whether the record has a readable file stream, and ProcessStream then
 * fills the filename, directory, text info and icon from named streams the base class feeds it.
 * Detection results arrive later through SetDetectData, which replaces the type lists, thumbnail
 * and size under one lock and then notifies Detected subscribers asynchronously. The Types,
 * StrTypes and Thumbnail getters take the same lock, so none of them reads a field midway through
 * an update.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Storage.IECache
{
    using LanneTra.NativeWrappers;
    using LanneTra.NodesLogic;
    using System.Runtime.CompilerServices;
    using UtilsLib.Generic;

    [NodeType("IECache")]
    public class IECacheRecordNode: StorageFileNode
                                  , ITextInfoNode
                                  , IDetectingNode
    {

		private string filename;
		private string dir;
		private string iconName;
        private string _info;
        private Image thumbnail;
        private const int thumbnailWidth = 100;
        private const int thumbnailHeight = 100;
		protected string detectedIconName;
        protected bool isDeleted;
        private bool fileNotFound;
        private bool hasBinaryStream;

        #region IDetectingNode Members
        /// <summary>
        /// Detection flag with its own lock; IsDetected reads it and only SetDetectData sets it.
        /// </summary>
        ObjectRef<bool>         isDetected      = new ObjectRef<bool>(false);
        /// <summary>
        /// Guards the writes of types, strTypes, thumbnail and size; the getters for the first
        /// three lock it too.
        /// </summary>
        Object                  syncTypes       = new Object();
        List<int>               types           = new List<int>();
        List<string>            strTypes        = new List<string>();
        /// <summary>
        /// Stays -1 until SetDetectData supplies a size.
        /// </summary>
        private long            size            = -1;
        #endregion

		/// <summary>
		/// Opening the file stream and disposing it at once is only a probe. Success sets
		/// hasBinaryStream, NotFoundException clears it, and any other exception leaves the
		/// constructor.
		/// </summary>
		public IECacheRecordNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
            try
            {
                using (this.GetFileRandomStream())
                {
                    this.hasBinaryStream = true;
                }
            }
            catch (NotFoundException)
            {
                this.hasBinaryStream = false;
            }
		}

        #region IDisposable Members

        public override void Dispose()
        {
            base.Dispose();
        }

        #endregion

        protected override void ProcessStream(IStreamValue stream)
        {
            // Each named stream sets at most one field; names not handled here go to the base
            // class so its own fields still get filled.
            switch (stream.Name)
            {
                case "Type":
                    // Type values are four-character codes compared exactly, so the trailing space
                    // in "URL " must match; any other code falls back to the base icon. If no Type
                    // stream arrives, iconName stays null and IconName returns null.
                    switch ((string)stream.Value)
                    {
                        case @"URL ":
                            this.iconName = "url_icon";
                            break;
                        case @"REDR":
                            this.iconName = "redr_icon";
                            break;
                        case @"LEAK":
                            this.iconName = "leak_icon";
                            break;

                        default:
                            this.iconName = base.IconName;
                            break;
                    }
                    break;
                case "FullTextInfo":
                    this._info = (string)stream.Value;
                    break;
                case "Dir":
                    this.dir = (string)stream.Value;
                    break;
                case "Filename":
                    this.filename = (string)stream.Value;
                    break;

                default:
                    base.ProcessStream(stream);
                    break;
            }
        }

        /// <summary>
        /// A null or empty filename falls back to the base name.
        /// </summary>
        public override string Name
        {
            get
            {
                if (this.filename != null && this.filename != "")
                    return this.filename;

                return base.Name;
            }
        }

        public override string IconName
        {
            get
            {
                return this.iconName;
            }
        }

        protected override bool MinimizeNativeMemory
        {
            get
            {
                return false;
            }
        }

        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.IECacheRecord.";
            }
        }

        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        public bool HasBinaryStream
        {
            get
            {
                return this.hasBinaryStream;
            }
        }

        #region ITextInfoNode Members

        public string TextInfo
        {
            get 
            {
                return this._info;
            }
        }

        #endregion

        #region ISmartAnalyzerNode Members

        public bool IsP2cStorage
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region IDetectingNode Members

        public virtual bool IsDetected
        {
            get
            {
                using (isDetected.Lock())
                    return isDetected.Value;
            }
        }

        /// <summary>
        /// The lock covers only reading the field. Since SetDetectData assigns new lists rather
        /// than changing old ones, a caller keeps the list it got even after a later update.
        /// </summary>
        public virtual IEnumerable<int> Types
        {
            get
            {
                IEnumerable<int> res;
                lock (syncTypes)
                    res = this.types;
                return res;
            }
        }

        public virtual IEnumerable<String> StrTypes
        {
            get
            {
                IEnumerable<String> res;
                lock (syncTypes)
                    res = this.strTypes;
                return res; 
            }
        }

        public Image Thumbnail
        {
            get
            {
                Image res;
                lock (syncTypes)
                    res = this.thumbnail;
                return res;
            }
        }

        public Int64 Size
        {
            get
            {
                return size;
            }
        }

        private DetectedDelegate detected;
        /// <summary>
        /// The synchronized accessors lock on this instance, so concurrent subscribe and
        /// unsubscribe calls do not lose handlers.
        /// </summary>
        public event DetectedDelegate Detected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                detected += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                detected -= value;
            }
        }

        /// <summary>
        /// A null types argument means not detected and stores an empty list; any non-null
        /// sequence, even an empty one, is copied and marks the node detected. The previous
        /// thumbnail is disposed before the new one is stored, so the node takes ownership of the
        /// image it is given. Handlers are started one by one with BeginInvoke after the lock is
        /// released, so they run on thread-pool threads and this method does not wait for them.
        /// </summary>
        public virtual void SetDetectData(IDetectManager detectManager, IEnumerable<int> types, Image thumbnail, Int64 size)
        {
            lock (syncTypes)
            {
                this.size = size;
                this.types = types != null ? new List<int>(types) : new List<int>();
                this.strTypes = new List<string>();
                if (this.thumbnail != null)
                    this.thumbnail.Dispose();
                this.thumbnail = thumbnail;
                if (types != null)
                {
                    using (isDetected.Lock())
                        isDetected.Value = true;
                }
                else
                {
                    using (isDetected.Lock())
                        isDetected.Value = false;
                }
            }
            if (detected != null)
            {
                foreach (DetectedDelegate de in detected.GetInvocationList())
                    de.BeginInvoke(this, null, null);
            }
        }

        #endregion

        #region IDetectingNode Members


        private Object syncGenerateBinaryNode = new Object();

        #endregion

        /// <summary>
        /// Each CreateNode call builds a new record node, which runs the stream probe in its
        /// constructor.
        /// </summary>
        public class IECacheRecordNodeGenerator: IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new IECacheRecordNode(parent, storage);
            }

            #endregion
        } // IECacheRecordNodeGenerator
    } // IECacheRecordNode
}
