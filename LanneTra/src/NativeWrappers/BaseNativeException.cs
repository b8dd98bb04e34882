/*
 * Turns error objects returned by the P2CNative library into managed exceptions, and names the
 * streams that storage code opens. Dispatch asks the library for an error object, reads its
 * numeric type and throws the matching subclass, which keeps the native pointer. Constructors run
 * base first, so a derived constructor can already use the text or number that its base read from
 * that pointer. Messages come from the main model's resource manager, either by a fixed key or by
 * using the native text as the key, or from ErrorMessage for numeric codes. The native object is
 * freed once, by Dispose or by the finalizer.
 */
using System;
using System.Runtime.InteropServices;

using LanneTra.NodesLogic;
using LanneTra.Model;
using LanneTra.Parsers;
using UtilsLib.Native;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// Names passed as strings to storage calls such as Storage.OpenStream, so callers share one
    /// spelling of each stream name.
    /// </summary>
    public class NativeStreamNames
    {
        public const string GuiNode = "p2c_gui_node";
        public const string NodeId = "p2c_id";
        
        public const string PluginId = "plugin_id";
        public const string StorageType = "storage_type";

        public const string Icon = "icon";
        public const string IconBig = "icon_big";
        public const string DetectType = "detect_type";

        public const string BinaryFile = "binary_file";
        public const string FileSlack = "file_slack";
        public const string SkipStream = "skip_stream";

        public const string ConvertedText = "converted_text";
        public const string TextFile = "text_file";

        public const string FileAttributes = "file_attributes";

        public const string IsDeleted = "is_deleted";
        public const string IsTrash = "is_trash";
        
        public const string FreeSpaceFolder = "free_space_folder";

        #region chats
        //chat emails
        public const string AttachmentsCount = "attachments_count";
        public const string IsRecovered = "is_recovered";
        //chat
        public const string MessageCount = "message_count";
        public const string CreationTime = "creation_time";
        public const string LastAccessTime = "last_access_time";
        public const string LastModificationTime = "last_modification_time";
        public const string ChangeTime = "last_change_time";
        public const string CanEnumerateFolders = "can_enumerate_folders";
        public const string CanEnumerateMessages = "can_enumerate_messages";
        #endregion

        //browser streams
        public const string URL = "URL";
        public const string Title = "Title";

        //EXIF
        public const string Exif = "EXIF";
    }

    /// <summary>
    /// Base for exceptions that wrap a native error object; self is the pointer this instance
    /// frees, and it is IntPtr.Zero once freed.
    /// </summary>
    public abstract class BaseNativeException : Exception, IDisposable
    {
        IntPtr self = IntPtr.Zero;

        protected BaseNativeException(IntPtr self)
        {
            this.self = self;
        }

        protected BaseNativeException(IntPtr self, String message)
            : base(message)
        {
            this.self = self;
        }

        #region C wrappers
        [DllImport("P2CNative")]
        static extern Int32 GetType_INativeException(IntPtr self);

        [DllImport("P2CNative")]
        static extern void dtor_INativeException(IntPtr self);


        /// <summary>
        /// Dispatch treats IntPtr.Zero from this call as no error and returns without throwing.
        /// </summary>
        [DllImport("P2CNative")]
        static extern IntPtr DispatchNativeException(Int32 status, Int32 data);

        #endregion

        public static void Dispatch(Int32 status, Int32 data)
        {
            Dispatch(DispatchNativeException(status, data));
        }

        /// <summary>
        /// Returns normally when ptr is IntPtr.Zero and throws in every other case. The native type
        /// id selects the subclass: for example, neWrongParams gives a WrongParamsNativeException,
        /// which reads its text and number from ptr and keeps ptr to free later.
        /// </summary>
        public static void Dispatch(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                Int32 id = GetType_INativeException(ptr);

                switch ((NativeExceptionType)id)
                {
                    case NativeExceptionType.neUnknownError: throw new UnknownErrorNativeException(ptr);
                    case NativeExceptionType.neBadAlloc: throw new BadAllocNativeException(ptr);
                    case NativeExceptionType.neStdException: throw new StdNativeException(ptr);
                    case NativeExceptionType.neWrongParams: throw new WrongParamsNativeException(ptr);
                    case NativeExceptionType.neWin32Fail: throw new Win32FailNativeException(ptr);
                    case NativeExceptionType.neNotSupported: throw new NotSupportedNativeException(ptr);
                    case NativeExceptionType.neOIError: throw new OINativeException(ptr);
                    case NativeExceptionType.neStorageError: throw new OLEStorageNativeException(ptr);
                    case NativeExceptionType.neGeneralNetworkError: throw new GeneralNetworkNativeException(ptr);
                    case NativeExceptionType.neRequiredPluginSetings: throw new RequiredPluginSetingsNativeException(ptr);
                    case NativeExceptionType.neInterrupted: throw new InterruptedException(ptr);
                    case NativeExceptionType.neOpenFailed: throw new OpenFailedException(ptr);
                    case NativeExceptionType.neWrongPassword: throw new WrongPasswordException(ptr);
                    case NativeExceptionType.neInitError: throw new InitErrorException(ptr);
                    case NativeExceptionType.neFileError: throw new FileErrorNativeException(ptr);
                    case NativeExceptionType.neCantMountNetworkDrive: throw new CantMountNetworkDriveException(ptr);
					case NativeExceptionType.neSharingViolation: throw new SharingViolationException(ptr);
					case NativeExceptionType.neNotFound: throw new NotFoundException(ptr);
					case NativeExceptionType.neReadOnlyError: throw new ReadOnlyException(ptr);
                    // An id outside the listed cases becomes a P2CNativeException, whose message
                    // is the resource text formatted with the id; this exception does not wrap
                    // ptr.
                    default: throw new P2CNativeException(String.Format(Model.Model.MainModel.ResourceManager.GetMessage("Exception.UnknownCodeOfException"), id));
                }
            }
        }

        public NativeExceptionType ExceptionType
        {
            get
            {
                // Asks the native object for its type on every read instead of caching it.
                return (NativeExceptionType)GetType_INativeException(self);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
			// Locking on the instance makes the check and the reset one step, so an explicit
			// Dispose and the finalizer, or two Dispose calls, cannot free the same native object
			// twice.
			lock (this)
			{
				if (self != IntPtr.Zero)
				{
					dtor_INativeException(self);
					self = IntPtr.Zero;
				}
			}

            // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Frees the native object when the exception was never disposed explicitly.
        /// </summary>
        ~BaseNativeException()
        {
            Dispose();
        }
    }

    /// <summary>
    /// Like BadAlloc, NotSupported and Interrupted below, this passes no message, so Message is the
    /// default text of Exception.
    /// </summary>
    public class UnknownErrorNativeException : BaseNativeException
    {
        public UnknownErrorNativeException(IntPtr self)
            : base(self)
        {
        }
    }

    public class BadAllocNativeException : BaseNativeException
    {
        public BadAllocNativeException(IntPtr self)
            : base(self)
        {
        }
    }

    public class NotSupportedNativeException : BaseNativeException
    {
        public NotSupportedNativeException(IntPtr self)
            : base(self)
        {
        }
    }   

    /// <summary>
    /// Reads the native error text once, in the constructor; that text is kept as OriginalMessage
    /// and is also used as a resource key to get the localized Message.
    /// </summary>
    public class StdNativeException : BaseNativeException
    {
        [DllImport("P2CNative")]
        static extern void What_StdException(IntPtr self, StringReceiverHandler stringReceiverHandler);

        String mes = "";
        String originalMessage = "";

        public StdNativeException(IntPtr self)
            : base(self)
        {
            // The receiver collects the string that the native call hands back through
            // ReceiveHandler.
            StringReceiverBase uni = new UniStringReceiver();
            What_StdException(self, uni.ReceiveHandler);
            originalMessage = uni.String;
            // The raw native text is the lookup key, so Message shows whatever the resource
            // manager returns for that text.
            mes = Model.Model.MainModel.ResourceManager.GetMessage(originalMessage);
        }

        public override String Message
        {
            get
            {
                return mes;
            }
        }

        public string OriginalMessage 
        {
            get 
            {
                return originalMessage;
            }
        }
    }

    /// <summary>
    /// Adds the numeric code held by the native object; number is filled before any derived
    /// constructor body runs, so derived classes can map it to text.
    /// </summary>
    public abstract class BaseNumberException : StdNativeException
    {
        #region C wrappers
        [DllImport("P2CNative")]
        static extern Int32 GetNumber_BaseNumberException(IntPtr self);
        #endregion

        protected Int32 number;

        public BaseNumberException(IntPtr self)
            : base(self)
        {
            number = GetNumber_BaseNumberException(self);
        }

        public Int32 Number
        {
            get
            {
                return number;
            }
        }

        public override string Message
        {
            get
            {
                // For example, a base message "Bad parameter" and number 3 give "Bad parameter -
                // code : 3".
                return String.Format("{0} - code : {1}", base.Message, number);
            }
        }
    }

    public class WrongParamsNativeException : BaseNumberException
    {
        public WrongParamsNativeException(IntPtr self)
            : base(self)
        {
        }
    }

    public class Win32FailNativeException : BaseNumberException
    {
        String win32Message = "";

        public Win32FailNativeException(IntPtr self)
            : base(self)
        {
            // Message then returns only the text that ErrorMessage.Get gives for the number,
            // replacing the inherited native text and the code suffix.
            win32Message = ErrorMessage.Get(number);
        }

        public override String Message
        {
            get
            {
                return win32Message;
            }
        }
    }

    public class OINativeException : BaseNumberException
    {
        public OINativeException(IntPtr self)
            : base(self)
        {
        }
    }

    /// <summary>
    /// Inherits the Win32 mapping, so its Message also comes from ErrorMessage.Get for the native
    /// number.
    /// </summary>
    public class OLEStorageNativeException : Win32FailNativeException
    {
        public OLEStorageNativeException(IntPtr self)
            : base(self)
        {
        }
    }

    /// <summary>
    /// Ignores any native text: Message is always the AgentDisconnected resource looked up in the
    /// constructor.
    /// </summary>
    public class GeneralNetworkNativeException : BaseNativeException
    {
        String mes;

        public GeneralNetworkNativeException(IntPtr self)
            : base(self)
        {
            mes = Model.Model.MainModel.ResourceManager.GetMessage("Exception.AgentDisconnected");
        }

        public override String Message
        {
            get
            {
                return mes;
            }
        }
    }

    public class RequiredPluginSetingsNativeException : StdNativeException
    {
        public RequiredPluginSetingsNativeException(IntPtr self)
            : base(self)
        {     
        }
    }

    public class InterruptedException : BaseNativeException
    {
        public InterruptedException(IntPtr self)
            : base(self)
        {
        }
    }

    public class OpenFailedException : BaseNativeException
    {
        /// <summary>
        /// The message is looked up by a fixed key when the exception is built and is handed to
        /// Exception, the same pattern the other fixed-message classes below use.
        /// </summary>
        public OpenFailedException(IntPtr self)
            : base(self, Model.Model.MainModel.ResourceManager.GetMessage("Exception.OpenFailedException"))
        {
        }
    }

    public class WrongPasswordException : BaseNativeException
    {
        public WrongPasswordException(IntPtr self)
            : base(self, Model.Model.MainModel.ResourceManager.GetMessage("Exception.WrongPasswordException"))
        {
        }
    }

    public class InitErrorException : BaseNativeException
    {
        public InitErrorException(IntPtr self)
            : base(self, Model.Model.MainModel.ResourceManager.GetMessage("Exception.InitErrorException"))
        {
        }
    }

    public class FileErrorNativeException : BaseNumberException
    {
        String errorMessage = "";

        public FileErrorNativeException(IntPtr self)
            : base(self)
        {
            // As in Win32FailNativeException, Message is only the mapped text, without the native
            // message or the code.
            errorMessage = ErrorMessage.GetFileErrorMessage(number);
        }

        public override String Message
        {
            get
            {
                return errorMessage;
            }
        }
    }

    public class CantMountNetworkDriveException : BaseNativeException
    {
        public CantMountNetworkDriveException(IntPtr self)
            : base(self, Model.Model.MainModel.ResourceManager.GetMessage("Exception.CantMountNetworkDriveException"))
        {
        }
    }

    public class SharingViolationException : BaseNativeException
	{
		public SharingViolationException(IntPtr self)
			: base(self, Model.Model.MainModel.ResourceManager.GetMessage("Exception.SharingViolation"))
		{
		}
	}

	public class NotFoundException : BaseNativeException
	{
		public NotFoundException(IntPtr self)
			: base(self, Model.Model.MainModel.ResourceManager.GetMessage("Exception.NotFound"))
		{
		}
	}

	public class ReadOnlyException : BaseNativeException
	{
		public ReadOnlyException(IntPtr self)
			: base(self, Model.Model.MainModel.ResourceManager.GetMessage("Exception.ReadOnly"))
		{
		}
	}
}
