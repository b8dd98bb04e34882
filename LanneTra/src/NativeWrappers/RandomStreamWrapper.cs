/*
 * Wraps a native random-access stream handle, adding a size, a movable position and a managed
 * CsRandomStream over the same wrapper. The constructor reads the size once and builds the managed
 * stream. Position goes to the native handle on every get and set, while Size keeps the value read
 * at construction. BuildValue exposes the managed stream as the value, and ReadToEndEx decodes
 * that stream as text.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace LanneTra.NativeWrappers
{
    /// <summary>Поток, с возможностью перемещения по участку данных</summary>
    public class RandomStreamWrapper : StreamWrapper
    {
        #region native methods

        [DllImport("P2CNative")]
        protected static extern IntPtr GetPosition_IRandomStream(IntPtr self, ref long position);

        [DllImport("P2CNative")]
        protected static extern IntPtr SetPosition_IRandomStream(IntPtr self, long position);

        [DllImport("P2CNative")]
        protected static extern IntPtr GetSize_IRandomStream(IntPtr self, ref long size);
        #endregion native methods

        #region private fields
        /// <summary>
        /// Managed stream over this wrapper, created in the constructor; it is both the value
        /// BuildValue hands out and the source ReadToEndEx reads.
        /// </summary>
        private CsRandomStream csRandomStream;
        /// <summary>
        /// Filled once by the native size query in the constructor and never refreshed; a clone
        /// reads it again for itself.
        /// </summary>
        private long size;
        #endregion private fields

        public RandomStreamWrapper(IntPtr self, ResourceWrapper owner)
            : base(self, owner)
        {
            // If the size query or the stream construction throws, SafeDispose runs before the
            // exception is rethrown, because the caller never receives the half-built object and
            // could not dispose it.
            try
            {
                BaseNativeException.Dispatch(GetSize_IRandomStream(this.self, ref size));
                csRandomStream = new CsRandomStream(this, false);
            }
            catch
            {
                SafeDispose();
                throw;
            }
        }

        #region overrides

        /// <summary>Построение значения потока в зависимости от его формата</summary>
        protected override bool BuildValue()
        {
            // Native binary format always yields the raw stream. Any other format goes to the base
            // builder first and falls back to the raw stream when that returns false, so this
            // method reports success in every case.
            if (formatId == StreamFormatType.enNativeBinary)
            {
                value = csRandomStream;
            }
            else if (!base.BuildValue())
            {
                value = csRandomStream;
            }
            return true;
        }

        /// <summary>Клонирование потока, создание нового соединения с ресурсом</summary>
        public override StreamWrapper Clone()
        {
            // CloneSelfNative supplies a new native handle. The clone keeps the same owner and
            // runs the constructor again, so it gets its own size and its own managed stream.
            return new RandomStreamWrapper(CloneSelfNative(), owner);
        }

        /// <summary>Имя потока</summary>
        public override string ToString()
        {
            return String.Format("RandomStream \"{0}\"", name);
        }
        #endregion overrides

        #region members

        /// <summary>Считывание всего потока с автоматическим определением кодировки</summary>
        public string ReadToEndEx()
        {
            return ReadToEndEx(null);
        }

        /// <summary>Считывание всего потока</summary>
        /// <param name="encoding"><c>null</c> для автоматического определения кодировки</param>
        public string ReadToEndEx(Encoding encoding)
        {
            StreamReader sr = null;
            if (encoding != null)
            {
                sr = new StreamReader(csRandomStream, encoding);
            }
            else
            {
                // With no encoding given, the reader detects the encoding from a byte order mark.
                sr = new StreamReader(csRandomStream, true);
            }
            using (sr)
            {
                return sr.ReadToEnd();
            }
        }

        #endregion

        /// <summary>Размер потока</summary>
        public long Size { get { return size; } }

        /// <summary>Позиция</summary>
        public long Position
        {
            get
            {
                long position = 0;
                BaseNativeException.Dispatch(GetPosition_IRandomStream(self, ref position));
                return position;
            }
            set { BaseNativeException.Dispatch(SetPosition_IRandomStream(self, value)); }
        }
    }
}
