/*
 * Base for tasks that copy a storage stream into a local file. AcquireStreamFromStorage opens the
 * named stream and chooses a resumable copy for random-access streams, or a sequential copy from
 * the start otherwise. Both loops read 100 KB blocks, block on runEvent so the task can be paused,
 * stop when CheckAbort reports an abort, and report progress about every half second. Helpers read
 * stored timestamps with a current-time fallback and write an MD5 side file next to an output.
 */
using System;
using System.IO;
using System.Diagnostics;
using UtilsLib.Utills;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using LanneTra.Utils;
using LanneTra.Reports;
using dorlafen.Framework.File;

namespace LanneTra.Tasks.Storage
{
    public abstract class BaseStreamAcquiringTask : ThreadTask
    {
        static string strAcquiring = Model.Model.MainModel.ResourceManager.GetMessage("StreamAcquiringTask.Acquiring");
        /// <summary>
        /// 102,400 bytes per read, which is also the size of each copy buffer.
        /// </summary>
        const int bufferSize = 1024 * 100;
        /// <summary>
        /// Minimum interval, in milliseconds, between progress updates during a copy.
        /// </summary>
        const int msDiffUpdate = 500;

        protected BaseStreamAcquiringTask() { }
        protected BaseStreamAcquiringTask(TaskSerializationInfo info) : base(info) { }

        #region Aqcuiring Random Stream
        /// <summary>
        /// A non-zero startPos resumes an existing file, which must already be at least that long,
        /// and both streams are positioned there. Starting at zero picks a unique name if the file
        /// exists, and the ref filePath returns the name actually used. Returns false on abort and
        /// true at end of stream.
        /// </summary>
        private bool AcquireRandomStream(RandomStreamWrapper stream, ref string filePath, long startPos)
        {
            FileStream writeStream = null;
            try
            {
                if ((startPos == 0) && File.Exists(filePath))
                    filePath = NameChecker.CreateUniqueFileName(filePath);

                writeStream = new System.IO.FileStream(NativeUtils.GetWritableHandle(filePath, startPos != 0), System.IO.FileAccess.ReadWrite);
                if (writeStream.Length < startPos)
                    throw new IOException("File size is less than saved position.");

                long filePos = startPos;

                writeStream.Seek(filePos, System.IO.SeekOrigin.Begin);
                byte[] buffer = new byte[bufferSize];
                DateTime currTime = DateTime.Now;
                using (RandomNStream nStream = new RandomNStream(stream))
                {
                    Stream inStream = nStream.CsStream;
                    long len = inStream.Length;
                    inStream.Seek(filePos, SeekOrigin.Begin);
                    OnStreamAcquiringProgress(startPos, len);
                    OnUpdate();

                    while (true)
                    {
                        // Blocks while the task is paused, then checks for abort before each
                        // block; the state is set back to running under the task lock.
                        runEvent.WaitOne();
                        if (CheckAbort())
                            return false;
                        lock (syncTask)
                            taskState = TaskState.tsRunning;

                        int bufferCount = inStream.Read(buffer, 0, bufferSize);
                        if (bufferCount == 0)//конец потока
                            break;
                        writeStream.Write(buffer, 0, bufferCount);
                        filePos += bufferCount;

                        // With 500 ms, a fast copy reports about twice a second rather than after
                        // every 100 KB block.
                        if ((DateTime.Now - currTime).TotalMilliseconds > msDiffUpdate)
                        {
                            OnStreamAcquiringProgress(filePos, len);
                            OnUpdate();
                            currTime = DateTime.Now;
                        }
                    }
                }
            }
            finally
            {
                // Runs on abort and on exceptions too, so the output file and its native handle
                // are released on every exit path.
                if (writeStream != null)
                {
                    writeStream.Close();
                    NativeUtils.CloseHandle(filePath, taskInfo.Source);
                }
            }
            return true;
        }
        #endregion
        #region Aqcuiring Stream
        /// <summary>
        /// Sequential variant with no resume. It always starts a new file at offset zero, and
        /// because the total length is unknown, progress is reported with a length of -1.
        /// </summary>
        private bool AcquireStream(StreamWrapper stream, ref string filePath)
        {
            FileStream writeStream = null;
            long filePos = 0;
            try
            {
                if (File.Exists(filePath))
                    filePath = NameChecker.CreateUniqueFileName(filePath);

                writeStream = new System.IO.FileStream(NativeUtils.GetWritableHandle(filePath), System.IO.FileAccess.ReadWrite);
                writeStream.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] buffer = new byte[bufferSize];

                int bufferCount = 0;
                DateTime currTime = DateTime.Now;
                OnStreamAcquiringProgress(filePos, -1);
                OnUpdate();

                while (true)
                {
                    runEvent.WaitOne();
                    if (CheckAbort())
                        return false;
                    lock (syncTask)
                        taskState = TaskState.tsRunning;

                    bufferCount = 0;
                    stream.Read(buffer, 0, bufferSize, ref bufferCount);
                    if (bufferCount == 0)//конец потока
                        break;
                    writeStream.Write(buffer, 0, bufferCount);
                    filePos += bufferCount;

                    if ((DateTime.Now - currTime).TotalMilliseconds > msDiffUpdate)
                    {
                        OnStreamAcquiringProgress(filePos, -1);
                        OnUpdate();
                        currTime = DateTime.Now;
                    }
                }

                return true;
            }
            finally
            {
                if (writeStream != null)
                {
                    writeStream.Close();
                    NativeUtils.CloseHandle(filePath, taskInfo.Source);
                }
            }
        }
        #endregion
        /// <summary>
        /// Throws if the stream cannot be opened. The stream is disposed after the copy, whichever
        /// variant ran.
        /// </summary>
        protected bool AcquireStreamFromStorage(StorageWrapper storage, string streamName, ref string filePath, long startPos)
        {
            using (StreamWrapper stream = storage.OpenStream(streamName))
            {
                if (stream == null)
                    throw new Exception("Cannot open stream " + streamName);

                bool ret = true;

                RandomStreamWrapper randStream = stream as RandomStreamWrapper;
                if (randStream != null)
                    ret = AcquireRandomStream(randStream, ref filePath, startPos);
                else
                    ret = AcquireStream(stream, ref filePath);

                return ret;
            }
        }
        /// <summary>
        /// Divides the byte count by 1000 until it is at most 1000. For example, filePos 1,500,000
        /// of 3,000,000 gives 1.5, unit index 2 and 50 percent. A length of -1 shows "??" in place
        /// of a percent.
        /// </summary>
        protected virtual void OnStreamAcquiringProgress(long filePos, long fileLength)
        {
            int type = 0;
            float value = filePos;
            while (value > 1000)
            {
                value /= 1000;
                type++;
            }
            DataSizeType unit = (DataSizeType)type;
            string strUnit = Model.Model.MainModel.ResourceManager.GetHeader(unit.ToString());
            if (fileLength == -1)
            {
                taskInfo.Progress = string.Format(strAcquiring, value.ToString("###.00"), "??", strUnit);
            }
            else
            {
                int progress = (int)(100.0 * filePos / fileLength);
                taskInfo.Progress = string.Format(strAcquiring, value.ToString("###.00"), progress, strUnit);
            }
        }
        /// <summary>
        /// Only fills a date that is still null, so a value set earlier is kept. A native failure
        /// while reading yields the current time instead.
        /// </summary>
        protected void ReadDate(StorageWrapper storage, string name, ref DateTime? date)
        {
            if (date == null)
            {
                try
                {
                    using (StreamWrapper stream = storage.OpenStream(name))
                    {
                        DateTimeCaster caster = (DateTimeCaster)stream.Value;
                        date = caster.ValueUtc;
                    }
                }
                catch (BaseNativeException)
                {
                    DateTime now = DateTime.Now;
                    date = (DateTime)(new DateTimeCaster(now, now.ToUniversalTime()));
                }
            }
        }

        /// <summary>
        /// Writes the file's MD5 into a sibling file named with ".MD5" appended; any failure is
        /// traced and otherwise ignored.
        /// </summary>
        protected void WriteFileMD5(string filepath)
        {
            try
            {
                string strHash = XSLTProcessor.CalcFileMD5(filepath);
                using (StreamWriter stream = new StreamWriter(filepath + ".MD5"))
                    stream.WriteLine(strHash);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }
    }
}
