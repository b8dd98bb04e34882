using System.Text;
using dorlafen.Interfaces;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Registry
{
    /// <summary>
    /// Registry value node; type, name and data come from storage streams, and binary types show a
    /// short hex preview.
    /// </summary>
    [NodeType(NodesLogic.NodeType.Registry)]
    public class RegistryValueNode : StorageFileNode, ITextInfoNode
    {
        #region RegValueNodeGenerator class ---------------
        public class RegValueNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new RegistryValueNode(parent, storage);
            }
        }
        #endregion

        #region Variables ----------------------
        string iconName = "";
        string data = "";
        RegValueType type;
        string varName = "";
        /// <summary>
        /// Largest number of bytes shown in the hex preview.
        /// </summary>
        const int maxBinaryShowing= 32;
        /// <summary>
        /// Static, so the header is read once for all registry value nodes.
        /// </summary>
        private static string strValData = resourceManager.GetHeader("Properties.Registry.val_data");
        #endregion ----------------------



        #region Constructor ------------
        public RegistryValueNode(INode parent, StorageWrapper storage)
            :base(parent, storage)
		{
		}
        #endregion -------------

        #region CanBeIndexed --------------------
        public override bool CanBeIndexed { get { return false; } }
        #endregion ---------------------

        #region Overrided members ------------------
        /// <summary>
        /// Locked so that clearing and refilling the bag is not seen halfway by another reader.
        /// </summary>
        protected override void FillPropertyBag()
        {
            lock(propertyBag)
            {
                propertyBag.Properties.Clear();
                base.FillPropertyBag ();
                // Binary data is read only here, and only for binary types; text types rely on the
                // value from "val_data".
                if(IsBinary)
                {
                    BuildBinaryValue();
                    if (data != null)
                        propertyBag.Properties.Add(CreatePropertySpecDirect(strValData, DefaultPropertyCategory, data));
                }
            }
		}	

        /// <summary>
        /// Stream names arrive one at a time; the order of val_type and val_data does not matter,
        /// since each one sets only its own field.
        /// </summary>
        protected override void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)
            {
                    case "val_name":           varName = (string) stream.Value; break;
        
                    case "val_type":
                    string valueTypeStr = (string)stream.Value;
                    switch (valueTypeStr)
                    {
                            case "REG_SZ":  type = RegValueType.REG_SZ; iconName = "regsz"; break;
                            case "REG_EXPAND_SZ":type = RegValueType.REG_EXPAND_SZ; iconName = "regsz"; break;
                            case "REG_MULTI_SZ":type = RegValueType.REG_MULTI_SZ; iconName = "regsz"; break;
                            // "REG_DWORD" maps to the little-endian DWORD type.
                            case "REG_DWORD":type = RegValueType.REG_DWORD_LITTLE_ENDIAN; iconName = "regdw"; break;
                            case "REG_DWORD_BIG_ENDIAN":type = RegValueType.REG_DWORD_BIG_ENDIAN; iconName = "regdw"; break;
                            case "REG_BINARY":type = RegValueType.REG_BINARY; iconName = "regdw"; break;
                            case "REG_FULL_RESOURCE_DESCRIPTOR":type = RegValueType.REG_FULL_RESOURCE_DESCRIPTOR; iconName = "regdw"; break;
                            case "REG_RESOURCE_LIST":type = RegValueType.REG_RESOURCE_LIST; iconName = "regdw"; break;
                            case "REG_RESOURCE_REQUIREMENTS_LIST":type = RegValueType.REG_RESOURCE_REQUIREMENTS_LIST; iconName = "regdw"; break;
                            case "REG_QWORD_LITTLE_ENDIAN":type = RegValueType.REG_QWORD_LITTLE_ENDIAN; iconName = "regdw"; break;
                            // An unknown type string goes to the base class and leaves type and
                            // icon unchanged, so the icon may stay empty.
                            default: base.ProcessStream (stream); break;

                    }
                    break;

                    case "val_data":    data = System.Convert.ToString (stream.Value); break;

                    default: base.ProcessStream (stream); break;
            }
        }		
        #endregion ------------------


        #region IconName --------------------
        public override string IconName { get { return iconName ; } }
        #endregion ------------------

        #region IsContainer --------------------
        public override bool IsContainer { get { return false; } }
        #endregion ---------------------

        #region PropertyResourcePrefics --------------------
        internal override string PropertyResourcePrefics { get { return "Properties.Registry."; } }
        #endregion ---------------------
        

        #region Private Members ------------------------
        /// <summary>
        /// Reads at most 32 bytes and formats each as two hex digits followed by a space. For bytes
        /// 0x0A 0xFF the result is "0A FF ", and "..." is added when the stream is longer than 32
        /// bytes.
        /// </summary>
        void BuildBinaryValue()
        {
            try
            {
                using (RandomStreamWrapper stream = (RandomStreamWrapper)Storage.OpenStream("binary_file"))
                {
                    byte[] buf = new byte[maxBinaryShowing];
                    int readed = 0;
                    stream.Read(buf, ref readed);
                    // On an empty stream, data keeps its earlier value.
                    if (readed > 0)
                    {

                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < readed; i++)
                        {
                            sb.Append(buf[i].ToString("X2"));
                            sb.Append(" ");
                        }
                        if (stream.Size > buf.Length) sb.Append("...");
                        data = sb.ToString();
                    }
                }
            }
            catch (NotSupportedNativeException)
            {
            }
            catch (NotFoundException)
            {
            }
        }

        #endregion ------------------

        #region Properties -----------------
        /// <summary>
        /// Only these four types get the hex preview; DWORD, QWORD and string types do not.
        /// </summary>
        public bool IsBinary
        {
            get
            {
                return type == RegValueType.REG_BINARY ||
                       type == RegValueType.REG_FULL_RESOURCE_DESCRIPTOR||
                       type == RegValueType.REG_RESOURCE_LIST               ||
                       type == RegValueType.REG_RESOURCE_REQUIREMENTS_LIST;
            }
        }
        public string TextInfo
        {
            get
            {
                return data;
            }
        }

        public RegValueType Type
        {
            get
            {
                return type;
            }
        }
        public string VariableName
        {
            get
            {
                return varName;
            }
        }
        #endregion -----------------        
    }
}
