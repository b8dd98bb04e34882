/*
 * Bridges a native image context object and managed event handlers. The constructor creates seven
 * callback delegates and passes them to ctor_ImageContextCaller, which returns the native handle
 * in self. The native side then calls back for an archive password, a wrong-password notice, NTFS
 * data blobs, NTFS scan options and image data blobs. Each callback raises the matching public
 * event, copies data between native memory and managed arrays, reports exceptions to
 * MainModel.OnProcessException, and returns an int status. The nested NTFSData and ImageData
 * classes keep these blobs in a database provider keyed by type, and Dispose releases the native
 * object once.
 */
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using UtilsLib.Generic;
using UtilsLib.Native;
using LanneTra.NativeWrappers;
using System.Text;
using LanneTra.Model;
namespace LanneTra.PluginContexts
{
    public class ImageContext : 
        IDisposable,
        IContext
    {
        public event GetImageParamsDelegate GetImageParams;
        public event WrongArchivePasswordDelegate WrongArchivePassword;
        public event GetNTFSDataDelegate GetNTFSData;
        public event SetNTFSDataDelegate SetNTFSData;
        public event GetNTFSParamsDelegate GetNTFSParams;
        public event GetImageDataDelegate GetImageData;
        public event SetImageDataDelegate SetImageData;
        
        /// <summary>
        /// Delegates passed to native code must stay reachable while native code can call them, so
        /// each callback is held in a field for the life of this object.
        /// </summary>
        protected InternalGetPasswordDelegate getPasswordCallback;
        protected InternalWrongArchivePasswordDelegate wrongArchivePasswordCallback;
        protected InternalGetNTFSDataDelegate getNTFSDataCallback;
        protected InternalSetNTFSDataDelegate setNTFSDataCallback;
        protected InternalGetNTFSParamsDelegate getNTFSParamsCallback;
        protected InternalGetImageDataDelegate getImageDataCallback;
        protected InternalSetImageDataDelegate setImageDataCallback;
        
        [System.Runtime.InteropServices.DllImport("P2CNative")]
        private static extern IntPtr ctor_ImageContextCaller(InternalGetPasswordDelegate GetPasswordCallback, InternalWrongArchivePasswordDelegate WrongArchivePasswordCallback, InternalGetNTFSDataDelegate GetNTFSDataCallback, InternalSetNTFSDataDelegate SetNTFSDataCallback, InternalGetNTFSParamsDelegate getNTFSParamsCallback, InternalGetImageDataDelegate GetImageDataCallback, InternalSetImageDataDelegate SetImageDataCallback, ref IntPtr self);
        [System.Runtime.InteropServices.DllImport("P2CNative")]
        private static extern IntPtr dtor_ImageContextCaller(IntPtr self);

        /// <summary>
        /// Native handle written by ctor_ImageContextCaller through ref and reset to Zero by
        /// Dispose.
        /// </summary>
        protected IntPtr self = IntPtr.Zero;
        protected UserContext userContext;
        private string url;
        private bool passiveMode;

        /// <summary>
        /// Persistable index of NTFS blobs: each item maps a Type to a provider row id and the log
        /// file MD5, while the blob bytes live in the provider.
        /// </summary>
        [Serializable]
        public class NTFSData : IDatabaseParameter
        {
            [Serializable]
            public class DbNtfsDataItem
            {
                public int Type;
                public byte[] LogFileMD5;
                public int DatabaseID;
            }
            public List<DbNtfsDataItem> Items = new List<DbNtfsDataItem>();
            private dorlafen.Interfaces.CaseDB.IDataProvider provider;
			
			/// <summary>
			/// Leaves provider null, so SetProvider must be called before SetParam, GetParam,
			/// RemoveFromDatabase or Replace, each of which uses it.
			/// </summary>
			public NTFSData() { }
			
            public NTFSData(NTFSDataItem item, int mountPointId, dorlafen.Interfaces.CaseDB.IDataProvider provider)
            {
                // The provider is set first because SetParam writes through it.
                SetProvider(provider);
                SetParam(item, mountPointId);
            }

            public void SetProvider(dorlafen.Interfaces.CaseDB.IDataProvider provider) 
            {
                this.provider = provider;
            }

            /// <summary>
            /// Keeps at most one item per Type. A matching item has its MD5 replaced and its row
            /// updated in place under the same DatabaseID, and a new Type adds a row under
            /// mountPointId. Example: with Type 3 at row 42, a Type 3 call updates row 42, and a
            /// Type 5 call adds a row and a second item.
            /// </summary>
            public void SetParam(NTFSDataItem item, int mountPointId) 
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Type == item.Type)
                    {
                        Items[i].LogFileMD5 = item.LogFileMD5;
                        provider.UpdateBinaryData(Items[i].DatabaseID, item.Data);
                        return;
                    }
                }
                DbNtfsDataItem newItem = new DbNtfsDataItem();
                newItem.Type = item.Type;
                newItem.LogFileMD5 = item.LogFileMD5;
                newItem.DatabaseID = provider.AddBinaryData(mountPointId, item.Data);
                Items.Add(newItem);
            }

            /// <summary>
            /// Reads the blob from the provider on every call and returns a new item with the
            /// stored MD5. It returns null when no item has the requested type.
            /// </summary>
            public NTFSDataItem GetParam(int type)
            {
                foreach (DbNtfsDataItem item in Items)
                {
                    if (item.Type == type)
                    {
                        NTFSDataItem retVal = new NTFSDataItem();
                        retVal.Type = type;
                        retVal.LogFileMD5 = item.LogFileMD5;
                        retVal.Data = provider.GetBinaryData(item.DatabaseID);
                        return retVal;
                    }
                }
                return null;
            }

            /// <summary>
            /// Deletes every referenced row and then empties the list, so a second call does
            /// nothing.
            /// </summary>
            public void RemoveFromDatabase() 
            {
                foreach (DbNtfsDataItem item in Items) 
                {
                    provider.RemoveBinary(item.DatabaseID);
                }
                Items.Clear();
            }

            /// <summary>
            /// Deletes the rows of this list whose ids are absent from the other list, and then
            /// adopts the other list object itself, not a copy. Example: own ids {1,2} and other
            /// ids {2,7} delete row 1 and leave {2,7}. Any other parameter type is only traced and
            /// changes nothing.
            /// </summary>
            public void Replace(IDatabaseParameter other)
            {
                NTFSData ntfsOther = other as NTFSData;
                if (ntfsOther != null) 
                {
                    bool found;
                    foreach (DbNtfsDataItem item in Items)
                    {
                        found = false;
                        foreach (DbNtfsDataItem otherItem in ntfsOther.Items)
                        {
                            if (otherItem.DatabaseID == item.DatabaseID)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                            provider.RemoveBinary(item.DatabaseID);
                    }
                    Items = ntfsOther.Items;
                    return;
                }
                Trace.WriteLine("NTFSData.Replace: unexpected parameter");
            }
        }

        /// <summary>
        /// Same scheme as NTFSData for image blobs, without an MD5.
        /// </summary>
        [Serializable]
        public class ImageData : IDatabaseParameter
        {
            [Serializable]
            public class DbImageDataItem
            {
                public int Type;
                public int DatabaseID;
            }
            public List<DbImageDataItem> Items = new List<DbImageDataItem>();
            private dorlafen.Interfaces.CaseDB.IDataProvider provider;

			public ImageData() { }

			public ImageData(ImageDataItem item, int mountPointId, dorlafen.Interfaces.CaseDB.IDataProvider provider)
            {
                SetProvider(provider);
                SetParam(item, mountPointId);
            }

            public void SetProvider(dorlafen.Interfaces.CaseDB.IDataProvider provider)
            {
                this.provider = provider;
            }

            /// <summary>
            /// An existing Type has its row updated in place, and a new Type adds a row and records
            /// the new id.
            /// </summary>
            public void SetParam(ImageDataItem item, int mountPointId)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Type == item.Type)
                    {
                        provider.UpdateBinaryData(Items[i].DatabaseID, item.Data);
                        return;
                    }
                }
                int newId = provider.AddBinaryData(mountPointId, item.Data);
                DbImageDataItem newItem = new DbImageDataItem();
                newItem.Type = item.Type;
                newItem.DatabaseID = newId;
                Items.Add(newItem);
            }

            /// <summary>
            /// Fetches the blob from the provider, or returns null when the type is absent.
            /// </summary>
            public ImageDataItem GetParam(int type)
            {
                foreach (DbImageDataItem item in Items)
                {
                    if (item.Type == type)
                    {
                        ImageDataItem retVal = new ImageDataItem();
                        retVal.Type = type;
                        retVal.Data = provider.GetBinaryData(item.DatabaseID);
                        return retVal;
                    }
                }
                return null;
            }

            public void RemoveFromDatabase()
            {
                foreach (DbImageDataItem item in Items)
                {
                    provider.RemoveBinary(item.DatabaseID);
                }
                Items.Clear();
            }

            /// <summary>
            /// Rows that are only in this list are deleted before the other list is adopted, and
            /// shared ids survive.
            /// </summary>
            public void Replace(IDatabaseParameter other)
            {
                ImageData ntfsOther = other as ImageData;
                if (ntfsOther != null)
                {
                    bool found;
                    foreach (DbImageDataItem item in Items)
                    {
                        found = false;
                        foreach (DbImageDataItem otherItem in ntfsOther.Items)
                        {
                            if (otherItem.DatabaseID == item.DatabaseID)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                            provider.RemoveBinary(item.DatabaseID);
                    }
                    Items = ntfsOther.Items;
                    return;
                }
                Trace.WriteLine("ImageDataItem.Replace: unexpected parameter");
            }
        }

        /// <summary>
        /// Scan options sent to native code as 0/1 flags. Four flags default to true, and
        /// ShowDOSNames defaults to false.
        /// </summary>
        [Serializable]
        public class NTFSParams
        {
            public bool SearchDeleted = true;
            public bool RecoverFolders = true;
            public bool TrashEnabled = true;
            public bool EmptySpacesEnabled = true;
            public bool ShowDOSNames;

            /// <summary>
            /// Only the four flags are passed as format arguments 0 to 3; ShowDOSNames is not
            /// passed.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(
                    String.Format(Model.Model.MainModel.ResourceManager.GetMessage("Image.NTFS.Context"),
                        SearchDeleted, RecoverFolders, TrashEnabled, EmptySpacesEnabled));
                return sb.ToString();
            }
        }

        [Serializable]
        public class ImageParams
        {
            public string password;
            public bool wrongPassword;
        }

        /// <summary>
        /// Carries one NTFS blob between the native callbacks and the public events; LogFileMD5
        /// holds 16 bytes.
        /// </summary>
        public class NTFSDataItem
        {
            public int Type;
            public byte[] LogFileMD5;
            public byte[] Data;
        }
        public class ImageDataItem
        {
            public int Type;
            public byte[] Data;
        }

        public delegate void GetImageParamsDelegate(ImageContext imageContext, out ImageParams param);
        public delegate void WrongArchivePasswordDelegate(ImageContext imageContext);
        /// <summary>
        /// The ObjectRef lets a handler pass a value back; doSearch starts as true.
        /// </summary>
        public delegate void GetNTFSDataDelegate(ImageContext imageContext, int type, NTFSDataItem param, ObjectRef<bool> doSearch);
        public delegate void SetNTFSDataDelegate(ImageContext imageContext, NTFSDataItem param);
        public delegate void GetNTFSParamsDelegate(ImageContext imageContext, ObjectRef<NTFSParams> param);
        public delegate void GetNTFSParamsDelegateEx(ImageContext imageContext, ObjectRef<NTFSParams> param, bool forFolder);
        public delegate void GetImageDataDelegate(ImageContext imageContext, int type, ImageDataItem param);
        public delegate void SetImageDataDelegate(ImageContext imageContext, ImageDataItem param);

        /// <summary>
        /// Native-facing signatures; the int return tells the native side whether a handler
        /// supplied the data.
        /// </summary>
        protected delegate int InternalGetPasswordDelegate(ref IntPtr password);
        protected delegate int InternalWrongArchivePasswordDelegate();
        protected delegate int InternalGetNTFSDataDelegate(IntPtr logFileMD5, int type, ref IntPtr data, ref int dataSize, ref int doSearch);
        protected delegate int InternalSetNTFSDataDelegate(IntPtr logFileMD5, int type, IntPtr data, int dataSize);
        protected delegate int InternalGetNTFSParamsDelegate(ref int searchDeleted, ref int recoverFolders, ref int trashEnabled, ref int emptySpacesEnabled, ref int showDOSNames);
        protected delegate int InternalGetImageDataDelegate(int type, ref IntPtr data, ref int dataSize);
        protected delegate int InternalSetImageDataDelegate(int type, IntPtr data, int dataSize);

        /// <summary>
        /// No URL and passive mode off.
        /// </summary>
        public ImageContext(UserContext userContext)
            : this(userContext, null, false)
        {
        }

        public ImageContext(UserContext userContext, string url, bool passiveMode)
        {
            this.userContext = userContext;
            this.url = url;
            this.passiveMode = passiveMode;
            // Every delegate is created before the native constructor, because all seven are
            // passed to it.
            getPasswordCallback = new InternalGetPasswordDelegate(this.InternalGetPassword);
            wrongArchivePasswordCallback = new InternalWrongArchivePasswordDelegate(this.InternalWrongArchivePasswordCallback);
            getNTFSDataCallback = new InternalGetNTFSDataDelegate(this.InternalGetNTFSData);
            setNTFSDataCallback = new InternalSetNTFSDataDelegate(this.InternalSetNTFSData);
            getNTFSParamsCallback = new InternalGetNTFSParamsDelegate(this.InternalGetNTFSParams);
            getImageDataCallback = new InternalGetImageDataDelegate(this.InternalGetImageData);
            setImageDataCallback = new InternalSetImageDataDelegate(this.InternalSetImageData);
            // self receives the native handle through ref, while the return value goes to
            // Dispatch.
            LanneTra.NativeWrappers.BaseNativeException.Dispatch(ctor_ImageContextCaller(getPasswordCallback, wrongArchivePasswordCallback, getNTFSDataCallback, setNTFSDataCallback, getNTFSParamsCallback, getImageDataCallback, setImageDataCallback, ref self));
        }

        public bool PassiveMode
        {
            get { return passiveMode; }
        }

        public string URL
        {
            get { return url; }
        }

        public UserContext UserContext
        {
            get { return userContext; }
        }

        public IntPtr Self
        {
            get { return self; }
        }

        /// <summary>
        /// Returns 1 only when a handler is attached and hands back non-null params. The password
        /// is copied into a Unicode CoTaskMem buffer that is not freed on this side, and a null
        /// password gives IntPtr.Zero. A missing handler, a null param or an exception returns 0.
        /// </summary>
        protected int InternalGetPassword(ref IntPtr password)
        {
            int result = 0;
            try
            {
                if (GetImageParams != null)
                {
                    ImageParams param = null;
                    GetImageParams(this, out param);
                    if (param != null)
                    {
                        password = Marshal.StringToCoTaskMemUni(param.password);
                        result = 1;
                    }
                }
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
            }
            return result;
        }

        protected int InternalWrongArchivePasswordCallback()
        {
            int result = 0;
            try
            {
                // With no subscriber the notice is not delivered and 0 is returned.
                if (WrongArchivePassword != null)
                {
                    WrongArchivePassword(this);
                    result = 1;
                }
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
            }
            return result;
        }

        /// <summary>
        /// Copies the 16-byte MD5 from native memory before raising the event. doSearch is written
        /// back whenever a handler runs, and it stays 1 unless the handler clears it. The blob is
        /// copied into a new CoTaskMem buffer with its length in dataSize, and 1 is returned only
        /// when the handler supplied Data.
        /// </summary>
        protected int InternalGetNTFSData(IntPtr logFileMD5, int type, ref IntPtr data, ref int dataSize, ref int doSearch)
        {
            int result = 0;
            try
            {
                if (GetNTFSData != null)
                {
                    NTFSDataItem param = new NTFSDataItem();
                    param.LogFileMD5 = new byte[16];
                    Marshal.Copy(logFileMD5, param.LogFileMD5, 0, 16);
                    ObjectRef<bool> tmp = new ObjectRef<bool>(true);
                    GetNTFSData(this, type, param, tmp);
                    doSearch = tmp.Value ? 1 : 0;
                    if (param.Data != null)
                    {
                        dataSize = param.Data.Length;
                        // Allocated here for the native caller; nothing on the managed side frees
                        // it.
                        data = Marshal.AllocCoTaskMem(dataSize);
                        Marshal.Copy(param.Data, 0, data, dataSize);
                        result = 1;
                    }
                }
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
            }
            return result;
        }

        /// <summary>
        /// Builds an item from the native MD5 and blob and passes it to the handler. A zero size or
        /// null pointer gives an empty array, and a negative size throws and is caught, returning
        /// 0.
        /// </summary>
        protected int InternalSetNTFSData(IntPtr logFileMD5, int type, IntPtr data, int dataSize)
        {
            int result = 0;
            try
            {
                if (SetNTFSData != null)
                {
                    NTFSDataItem param = new NTFSDataItem();
                    param.Type = type;
                    param.LogFileMD5 = new byte[16];
                    Marshal.Copy(logFileMD5, param.LogFileMD5, 0, 16);
                    param.Data = new byte[dataSize];
                    if (dataSize > 0 && data != IntPtr.Zero)
                    {
                        Marshal.Copy(data, param.Data, 0, dataSize);
                    }
                    SetNTFSData(this, param);
                    result = 1;
                }
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
            }
            return result;
        }

        /// <summary>
        /// Like InternalGetNTFSData without the MD5 and search flag: 1 only when the handler filled
        /// Data.
        /// </summary>
        protected int InternalGetImageData(int type, ref IntPtr data, ref int dataSize)
        {
            int result = 0;
            try
            {
                if (GetImageData != null)
                {
                    ImageDataItem param = new ImageDataItem();
                    GetImageData(this, type, param);
                    if (param.Data != null)
                    {
                        dataSize = param.Data.Length;
                        data = Marshal.AllocCoTaskMem(dataSize);
                        Marshal.Copy(param.Data, 0, data, dataSize);
                        result = 1;
                    }
                }
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
            }
            return result;
        }

        /// <summary>
        /// Copies the native blob into a managed array of dataSize bytes; an empty or null buffer
        /// gives an empty array.
        /// </summary>
        protected int InternalSetImageData(int type, IntPtr data, int dataSize)
        {
            int result = 0;
            try
            {
                if (SetImageData != null)
                {
                    ImageDataItem param = new ImageDataItem();
                    param.Type = type;
                    param.Data = new byte[dataSize];
                    if (dataSize > 0 && data != IntPtr.Zero)
                    {
                        Marshal.Copy(data, param.Data, 0, dataSize);
                    }
                    SetImageData(this, param);
                    result = 1;
                }
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
            }
            return result;
        }

        /// <summary>
        /// Three results: -1 means no handler or the handler threw, 0 means the handler left Value
        /// null, and 1 means all five flags were written as 0/1.
        /// </summary>
        protected int InternalGetNTFSParams(ref int searchDeleted, ref int recoverFolders, ref int trashEnabled, ref int emptySpacesEnabled, ref int showDOSNames)
        {
            int result = -1;
            try
            {
                if (GetNTFSParams != null)
                {
                    ObjectRef<NTFSParams> param = new ObjectRef<NTFSParams>(null);
                    GetNTFSParams(this, param);
                    if (param.Value != null)
                    {
                        searchDeleted = param.Value.SearchDeleted ? 1 : 0;
                        recoverFolders = param.Value.RecoverFolders ? 1 : 0;
                        trashEnabled = param.Value.TrashEnabled ? 1 : 0;
                        emptySpacesEnabled = param.Value.EmptySpacesEnabled ? 1 : 0;
                        showDOSNames = param.Value.ShowDOSNames ? 1 : 0;
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
            }
            return result;
        }

        public void Dispose()
        {
            // The lock and the Zero check make the native destructor run at most once, even if
            // Dispose and the finalizer both run.
            lock (this)
            {
                if (self != IntPtr.Zero)
                {
                    LanneTra.NativeWrappers.BaseNativeException.Dispatch(dtor_ImageContextCaller(self));
                    self = IntPtr.Zero;
                }
            }
            // The native object is already released, so finalization is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the native object when Dispose was never called.
        /// </summary>
        ~ImageContext()
        {
            Dispose();
        }

    }
}
