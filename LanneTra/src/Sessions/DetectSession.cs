/*
 * Runs a detection session over one or more storages and turns the native progress payloads into
 * DetectInfo records for subscribers. The constructor hooks ParseData and a finish handler onto
 * the inherited sessionObserver. Start or Start2 then hands the session to the connection's detect
 * processor. ParseData and Dispose lock on the same disposed flag, so parsing and teardown never
 * overlap and payloads that arrive after disposal are dropped.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.Generic;
using System.Drawing;

using UtilsLib.Utills;
using UtilsLib.Generic;

using LanneTra.NativeWrappers;

namespace LanneTra.Sessions
{
    public class DetectSession : BaseSession
    {
        /// <summary>
        /// Holds one detected item: its name, its list of type codes, a thumbnail that is null when
        /// none was sent or decoding failed, and a size.
        /// </summary>
        public class DetectInfo
        {
            private string urlName = "";
            private List<int> types = new List<int>();
            private Image thumbnail;
            private long size = -1;
            public DetectInfo(string urlName, List<int> types, Image thumbnail, long size)
            {
                this.urlName = urlName;
                this.types = types;
                this.thumbnail = thumbnail;
                this.size = size;
            }

            public string UrlName
            {
                get
                {
                    return this.urlName;
                }
            }
            public IEnumerable<int> Types
            {
                get
                {
                    return this.types;
                }
            }
            public Image Thumbnail
            {
                get
                {
                    return this.thumbnail;
                }
            }
            public long Size
            {
                get
                {
                    return this.size;
                }
            }
        }

        public delegate void DetectResultDelegate(IEnumerable<DetectInfo> detectInfos);
        public delegate void DetectFinishedDelegate();
        private DetectResultDelegate _detectResultObservers;
        private DetectFinishedDelegate _detectFinishedObservers;

        private Connection connection = null;

        /// <summary>
        /// This boxed flag also serves as the lock object, since a plain bool value cannot be
        /// locked on.
        /// </summary>
        private ObjectRef<Boolean> disposed = new ObjectRef<Boolean>(false);

        public DetectSession(Connection connection)
            : base(connection.SessionManager)
        {
            this.connection = connection;
            sessionObserver.Progress += new ProgressDelegate(this.ParseData);
            sessionObserver.Finished += new FinishedDelegate(this.sessionObserver_Finished);
        }

        /// <summary>
        /// The custom accessors lock the session instance, so subscribing and unsubscribing from
        /// several threads does not lose delegates.
        /// </summary>
        public event DetectResultDelegate DetectResult
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _detectResultObservers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _detectResultObservers -= value; }
        }

        public event DetectFinishedDelegate DetectFinished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _detectFinishedObservers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _detectFinishedObservers -= value; }
        }

        /// <summary>
        /// The payload is read in this order: an Int32 record count, then for each record a string
        /// read by ParseHelper.ReadWString, an Int32 type count followed by that many Int32 type
        /// codes, an Int16 thumbnail flag with a buffer that follows only when the flag is
        /// positive, and an Int64 size. Reading out of this order would misalign every later field.
        /// Parsing is skipped when the array is empty or there are no subscribers.
        /// </summary>
        public void ParseData(byte[] data)
        {
            lock (disposed)
            {
                if (disposed.Value)
                {
                    return;
                }

                if (this._detectResultObservers != null && data.Length > 0)
                {
                    List<DetectInfo> detectInfos = new List<DetectInfo>();
                    using (MemoryStream ms = new MemoryStream(data))
                    using (BinaryReader reader = new BinaryReader(ms, Encoding.Unicode))
                    {
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            string urlName = ParseHelper.ReadWString(reader);
                            int typesCount = reader.ReadInt32();
                            List<int> types = new List<int>();
                            for (int ti = 0; ti < typesCount; ti++)
                            {
                                types.Add(reader.ReadInt32());
                            }
                            Image image = null;
                            short thumbnailType = reader.ReadInt16();
                            if (thumbnailType > 0)
                            {
                                using (MemoryStream rawMS = new MemoryStream(ParseHelper.ReadBuffer(reader)))
                                {
                                    try
                                    {
                                        // The decoded bitmap is copied into a new Bitmap because a
                                        // Bitmap made from a stream needs that stream for its
                                        // whole life, and rawMS is disposed right after this.
                                        // Undecodable data is swallowed and leaves the thumbnail
                                        // null, and the size that follows is still read.
                                        using (Bitmap decoded = new Bitmap(rawMS))
                                        {
                                            image = new Bitmap(decoded);
                                        }
                                    }
                                    catch
                                    { }
                                }
                            }
                            long size = reader.ReadInt64();

                            detectInfos.Add(new DetectInfo(urlName, types, image, size));
                        }
                    }

                    // Observers run while the disposed lock is held, so a handler that blocks also
                    // holds up Dispose.
                    if (this._detectResultObservers != null)
                    {
                        _detectResultObservers(detectInfos);
                    }
                }
            }
        }

        /// <summary>
        /// Fires DetectFinished whatever the finish state is; the state and payload are not used.
        /// </summary>
        void sessionObserver_Finished(SessionFinishState state, byte[] data)
        {
            if (this._detectFinishedObservers != null)
            {
                _detectFinishedObservers();
            }
        }

        /// <summary>
        /// Start passes a single owner storage, while Start2 passes a list of storages to a second
        /// processor entry point. Both call OnBeforeStart first and pass the inherited description.
        /// </summary>
        public void Start(StorageWrapper ownerStorage)
        {
            this.OnBeforeStart();
            connection.DetectProcessor.StartDetectSession(this, description, ownerStorage);
        }

        public void Start2(List<StorageWrapper> storages)
        {
            this.OnBeforeStart();
            connection.DetectProcessor.StartDetectSession2(this, description, storages);
        }

        public override void Dispose()
        {
            lock (disposed)
            {
                // Removing with new delegate instances works because delegates with the same
                // target and method compare equal. Setting disposed inside the same lock means a
                // ParseData call already running finishes before teardown, and later calls return
                // at once.
                sessionObserver.Progress -= new ProgressDelegate(this.ParseData);
                sessionObserver.Finished -= new FinishedDelegate(this.sessionObserver_Finished);

                base.Dispose();

                disposed.Value = true;
            }
        }
    }
}
