/*
 * Wraps native handles from the P2CNative library in reference-counted objects and reads a native
 * stream through them. Each ResourceWrapper counts one reference for itself plus one for each
 * child built with it as owner, so a parent's handle is closed only after every child has released
 * it. Building a child increments the owner's count, and a child whose count falls below 1
 * decrements the owner's count in turn. ClonableWrapper adds native cloning. StreamWrapper reads
 * bytes, text and attributes from its handle, reads its name, property flag and format once in the
 * constructor, and parses Value only on first access. Each native call's returned pointer is
 * passed to BaseNativeException.Dispatch.
 */
using System;
using System.IO;
using System.Text;
using UtilsLib;
using UtilsLib.Native;
using LanneTra.Nodes;
using System.Runtime.InteropServices;
using LanneTra.Parsers;

namespace LanneTra.NativeWrappers {
    public class ResourceWrapper : IDisposable {
        protected bool disposed;
        public bool Disposed {
            get {
                return disposed;
            }
        }
        [DllImport("P2CNative", EntryPoint = "CloseResource")]
        public static extern IntPtr CloseResource(IntPtr self);
        protected IntPtr self = IntPtr.Zero;
        public IntPtr Self {
            get {
                return self;
            }
        }
        protected ResourceWrapper owner;
        public ResourceWrapper Owner {
            get {
                return owner;
            }
        }
        /// <summary>
        /// Starts at 1 for the wrapper's own reference; IncRefCounter adds one for each child built
        /// with this wrapper as owner.
        /// </summary>
        protected int refCounter = 1;
        // Set by the first Dispose, so the wrapper's own reference is dropped only once.
        private bool selfReleased;
        internal int RefCounter {
            get {
                return refCounter;
            }
        }
        /// <summary>
        /// Locks the same instance that Dispose locks, so a count change cannot interleave with the
        /// check that closes the handle.
        /// </summary>
        internal void IncRefCounter() {
            lock(this) {
                refCounter++;
            }
        }
        /// <summary>
        /// A child calls this on its owner when the child's count falls below 1. If the owner's own
        /// Dispose already ran, this is the call that closes the owner's handle. The lock is
        /// reentrant, so the nested Dispose can take it again.
        /// </summary>
        internal void DecRefCounterCheckDispose() {
            lock (this) {
                refCounter--;
                if (refCounter < 1) {
                    Dispose();
                }
            }
        }
        public override string ToString() {
            return String.Format("ResourceWrapper HashId={0} IntPtr={1} Owner={2}",
                GetHashCode(),
                self,
                owner != null ? owner.GetType().Name : null);
        }
		/// <summary>
		/// The owner's count is raised before registration, so if anything throws, SafeDispose
		/// drops this wrapper's reference, closes the handle and hands the owner its increment
		/// back.
		/// </summary>
		internal ResourceWrapper(IntPtr self, ResourceWrapper owner) {
            try {
                this.owner = owner;
                this.self = self;
                if (this.owner != null) {
                    this.owner.IncRefCounter();
                }
                // Registered while live; Dispose removes the entry once the handle is closed.
                RefCounterChecker.Add(this);
            } catch {
                SafeDispose();
                throw;
            }
        }
        /// <summary>
        /// Skips Dispose once the handle has been closed and disposed is set.
        /// </summary>
        protected void SafeDispose() {
            lock (this) {
                if (!disposed) {
                    Dispose();
                }
            }
        }
        /// <summary>
        /// The first call drops the wrapper's own reference, later calls drop nothing, and the handle
        /// is closed and the owner released only when the count falls below 1. Example: an owner
        /// with two children has count 3; its own Dispose leaves 2, and the handle closes when the
        /// second child disposes.
        /// </summary>
        public void Dispose() {
            lock (this) {
                if (!selfReleased) {
                    selfReleased = true;
                    refCounter--;
                }
                if (refCounter < 1) {
                    // A zeroed handle is never closed again.
                    if (self != IntPtr.Zero) {
                        BaseNativeException.Dispatch(CloseResource(self));
                        self = IntPtr.Zero;
                        disposed = true;
                        RefCounterChecker.Remove(this);
                    }
                    // The owner is released even when this handle was already zeroed, for example
                    // by RemoveFromRefCounterChecker. Nulling the field means a repeated Dispose
                    // releases the owner only once.
                    if (owner != null) {
                        owner.DecRefCounterCheckDispose();
                        owner = null;
                    }
                }
            }
            // Runs on every Dispose, even while the count is still above zero. After the first
            // call the finalizer no longer runs, and the handle closes only when the children
            // release it.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Zeroes the handle without calling CloseResource. A later Dispose therefore skips the
        /// close and leaves disposed false, but still releases the owner.
        /// </summary>
        internal void RemoveFromRefCounterChecker() {
            self = IntPtr.Zero;
            RefCounterChecker.Remove(this);
        }
        /// <summary>
        /// Drops the own reference through Dispose if no Dispose has run yet.
        /// </summary>
        ~ResourceWrapper() {
            Dispose();
        }
    }
    public class ClonableWrapper : ResourceWrapper {
        [DllImport("P2CNative", EntryPoint = "CloneVariant")]
        protected static extern IntPtr CloneVariant(IntPtr clonable, ref IntPtr cloned);
        public ClonableWrapper(IntPtr self, ResourceWrapper owner)
            : base(self, owner) {
        }
        /// <summary>
        /// CloneVariant writes the new handle into result, which stays IntPtr.Zero if the native
        /// call leaves it unset. The caller must wrap the returned handle.
        /// </summary>
        protected IntPtr CloneSelfNative() {
            IntPtr result = IntPtr.Zero;
            BaseNativeException.Dispatch(CloneVariant(self, ref result));
            return result;
        }
    }
    public class StreamWrapper : ClonableWrapper, IStreamValue, IBufferReader {
        [DllImport("P2CNative", EntryPoint = "StreamRead")]
        protected static extern IntPtr StreamRead(IntPtr stream, IntPtr pBuffer, long size, ref Int64 readed);
        [DllImport("P2CNative", EntryPoint = "GetStreamFormatId")]
        protected static extern IntPtr GetStreamFormatId(IntPtr stream, ref UInt32 formatId);
        [DllImport("P2CNative", EntryPoint = "HasStreamAttribute")]
        protected static extern IntPtr HasStreamAttribute(
            IntPtr stream,
            [MarshalAs(UnmanagedType.LPWStr)]
            string name,
            ref int hasAttribute);
        [DllImport("P2CNative", EntryPoint = "GetStreamAttribute")]
        protected static extern IntPtr GetStreamAttribute(
            IntPtr stream,
            [MarshalAs(UnmanagedType.LPWStr)]
            string name,
            UtilsLib.Native.StringReceiverHandler stringReceiverHandler);
        /// <summary>
        /// Passes false, so a stream marked failed is only traced, not rejected.
        /// </summary>
        internal StreamWrapper(IntPtr self, ResourceWrapper owner)
            : this(self, owner, false) {
        }

        protected string name;
        public string Name {
            get {
                return name;
            }
        }
        protected bool isProperty;
        public bool IsProperty {
            get {
                return isProperty;
            }
        }
        protected StreamFormatType formatId;
        public StreamFormatType FormatId {
            get {
                return formatId;
            }
        }
        protected object value;
        public object Value {
            get {
                // While value stays null, each access calls BuildValue again, so a stream whose
                // parse yields null is parsed on every access.
                if (value == null) BuildValue();
                return value;
            }
        }
        public byte[] ReadBufferToEnd() {
            return ReadBufferToEnd(1024);
        }
        public byte[] ReadBufferToEnd(int portionSize) {
            // A portion count of -1 means no limit on the number of portions.
            return ReadBuffer(portionSize, -1);
        }
        /// <summary>
        /// Reads portions of portionSize bytes until a read returns fewer bytes or portionCount
        /// portions are done. Example: portionSize 1024 on a 2500-byte stream reads 1024, 1024 and
        /// 452, then stops with 2500 bytes. With exactly 2048 bytes, a third read returns 0 and
        /// ends the loop.
        /// </summary>
        public byte[] ReadBuffer(int portionSize, int portionCount) {
            using (MemoryStream ms = new MemoryStream()) {
                Byte[] tempBuf = new Byte[portionSize];
                Int32 readed;

                Int32 count;
                for (count = 0; portionCount == -1 ? true : count < portionCount; count++) {
                    readed = 0;
                    Read(tempBuf, ref readed);
                    if (readed == 0) break;
                    ms.Write(tempBuf, 0, readed);
                    if (readed < portionSize) break;
                }
                // Only writes move the position, so Position equals the bytes collected. An empty
                // stream yields null, not an empty array.
                if (ms.Position == 0) return null;
                byte[] result = new byte[ms.Position];
                // GetBuffer can be longer than the data written, so only Position bytes are
                // copied.
                Array.Copy(ms.GetBuffer(), result, result.Length);
                return result;
            }
        }
        public string ReadToEnd() {
            // Encoding.Unicode is UTF-16 little-endian.
            return ReadToEnd(Encoding.Unicode);
        }
        /// <summary>
        /// Decodes the 1024-byte chunks with one Decoder and stops after a shorter chunk. Returns
        /// null when no bytes were read.
        /// </summary>
        public string ReadToEnd(Encoding encoding) {
            StringBuilder sb = null;
            Byte[] tempBuf = new Byte[1024];
            Int32 readed;
            // One decoder for all chunks keeps a character split across two chunks whole.
            Decoder decoder = encoding.GetDecoder();
            do {
                readed = 0;
                Read(tempBuf, ref readed);
                if (readed == 0) break;
                if (sb == null) sb = new StringBuilder();
                // The flush flag is true only for a short last chunk, so the decoder then emits
                // any bytes it still holds.
                char[] chars = new char[decoder.GetCharCount(tempBuf, 0, readed, readed < 1024)];
                decoder.GetChars(tempBuf, 0, readed, chars, 0, readed < 1024);
                sb.Append(chars);
            } while (readed >= 1024);
            if (sb == null) return null;
            int sbLenth = sb.Length;
            // Removes a single trailing NUL character, if present.
            if (sbLenth > 0 && sb[sbLenth - 1] == 0) sb.Remove(sbLenth - 1, 1);
            string result = sb.ToString();
            return result;
        }
        public void Read(byte[] buffer, ref int readed) {
            Read(buffer, 0, buffer.Length, ref readed);
        }
        public void Read(byte[] buffer, int offset, int readCount, ref int readed) {
            // Clamps the request to the room after offset. Example: a 1024-byte buffer with offset
            // 1000 and readCount 100 gives count 24. A negative result means offset is past the
            // end or readCount is negative.
            int count = Math.Min(readCount, buffer.Length - offset);
            if (count < 0) {
                throw new ArgumentException("Offset is greater then buffer length or readCount is negative ");
            }
            long readed64 = 0;
            using (GCHandleGuard handleGuard = new GCHandleGuard(buffer)) {
                // The guard's address is shifted by offset bytes and used only inside the using
                // block.
                IntPtr ptr = (IntPtr)((Int64)handleGuard.Ptr + offset);
                BaseNativeException.Dispatch(StreamRead(self, ptr, count, ref readed64));
            }
            readed = (int)readed64;
            // Native reads beyond count are rejected after the copy has already happened.
            if (readed > count) {
                throw new ArgumentException("Readed beyond requested size");
            }
        }
        private StreamFormatType GetFormatId() {
            uint formatId = 0;
            BaseNativeException.Dispatch(GetStreamFormatId(self, ref formatId));
            // The raw number is cast as is, so values with no StreamFormatType member pass through
            // unchanged.
            return (StreamFormatType)formatId;
        }
        public bool HasAttribute(string name) {
            int result = 0;
            BaseNativeException.Dispatch(HasStreamAttribute(self, name, ref result));
            // Any positive value from the native call counts as present.
            return result > 0;
        }
        public string GetAttribute(string name) {
            // The receiver collects the string through its callback during the native call.
            UniStringReceiver receiver = new UniStringReceiver();
            BaseNativeException.Dispatch(GetStreamAttribute(self, name, receiver.ReceiveHandler));
            return receiver.String;
        }
        public virtual StreamWrapper Clone() {
            // The clone shares this wrapper's owner, so the owner's count rises by one more.
            return new StreamWrapper(CloneSelfNative(), owner);
        }

        /// <summary>
        /// Network errors and thread aborts dispose the wrapper and rethrow. Other errors in each
        /// step are reported through OnProcessException, and construction goes on with the
        /// defaults: name "unknown", isProperty false and the default formatId.
        /// </summary>
        internal StreamWrapper(IntPtr self, ResourceWrapper owner, bool throwIfStreamFailed)
            : base(self, owner) {
            this.name = "unknown";
            try {
                try {
                    name = GetAttribute(CommonAttributes.anStreamName);
                    isProperty = HasAttribute(CommonAttributes.anProperty);
                }
                catch (GeneralNetworkNativeException) {
                    SafeDispose();
                    throw;
                }
                catch (System.Threading.ThreadAbortException) {
                    SafeDispose();
                    throw;
                }
                catch (Exception exc) {
                    Model.Model.MainModel.OnProcessException(exc);
                }
                try {
                    formatId = GetFormatId();
                }
                catch (NotSupportedNativeException exc) {
                    System.Diagnostics.Trace.WriteLine(
                        new System.Exception("Exception at StreamWrapper.GetFormatId(), stream name " + name, exc),
                        Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
                }
                catch (GeneralNetworkNativeException) {
                    SafeDispose();
                    throw;
                }
                catch (System.Threading.ThreadAbortException) {
                    SafeDispose();
                    throw;
                }
                catch (Exception exc) {
                    Model.Model.MainModel.OnProcessException(exc);
                }
                try {
                    if (HasAttribute(CommonAttributes.anStreamFailed)) {
                        // The exception thrown here reaches the general catch below, which
                        // rethrows it because the same flag is set; the outer catch then disposes.
                        if (throwIfStreamFailed) {
                            throw new System.Exception("Cannot open file, it is used by other process.");
                        }
                        System.Diagnostics.Trace.WriteLine(
                            new System.Exception("Error on stream creation : " + GetAttribute(CommonAttributes.anStreamFailed)),
                            Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
                    }
                }
                catch (GeneralNetworkNativeException) {
                    SafeDispose();
                    throw;
                }
                catch (System.Threading.ThreadAbortException) {
                    SafeDispose();
                    throw;
                }
                catch (Exception exc) {
                    if (throwIfStreamFailed) {
                        throw;
                    }
                    else {
                        Model.Model.MainModel.OnProcessException(exc);
                    }
                }
                string originalName = name;
                // CheckNameAndCorrect gets name by ref and can replace it. A false result reports
                // the name as it was before the call.
                if (!dorlafen.Framework.File.NameChecker.CheckNameAndCorrect(ref name)) {
                    Model.Model.MainModel.OnProcessException(new Exception("Wrong symbols in stream name : " + originalName));
                }
            }
            catch {
                // If an inner catch already disposed, this second Dispose does not decrement
                // again, because selfReleased is set.
                SafeDispose();
                throw;
            }
        }

        protected virtual bool BuildValue() {
            // The parser receives the format read in the constructor and writes the parsed result
            // into value.
            return StreamParser.BuildValue(this, formatId, out value);
        }

        public override string ToString() {
            return String.Format("Stream \"{0}\"", name);
        }

    }
}
