namespace LanneTra.NativeWrappers
{
    public enum PathType : int
    {
        NotDefined,
        MainData,
        AdditionalData
    }

    /// <summary>
    /// Status codes returned from native calls. Values are positional starting at stSuccess = 0, so
    /// the member order must match the native side.
    /// </summary>
    public enum NativeStatus : int
    {
        stSuccess,
        stFail,
        stBadAlloc,
        stWrongParams,
        stNotSupported,
        stWin32Fail,
        stEmpty,
        stNotFound,
        stGeneralNetworkError,
        stOIError,
        stStorageError,
        stRequiredPluginSettings,
        stInterrupted,
        stOpenFailed,
        stWrongPassword,
        stInitError,
        stFileError
    }

    /// <summary>
    /// enUnknownType is fixed at 0; each later member counts on by one from it, so enNativeInt8 is
    /// 1.
    /// </summary>
    public enum StreamFormatType: int 
    {
        enUnknownType = 0,

        enNativeInt8,
        enNativeInt16,
        enNativeInt32,
        enNativeInt64,
        enNativeUInt8,
        enNativeUInt16,
        enNativeUInt32,
        enNativeUInt64,
        enNativeUTF16,
        enNativeIcuString,
        enNativeBinary,
        enNativePNG,
        enNativeBool,
        enNativeDate,
    }

    /// <summary>
    /// Explicit values pin the variant kinds to fixed numbers independent of member order.
    /// </summary>
    public enum VariantType : int
    {
        vtEmpty = 0,
        vtStream = 1,
        vtRandomStream = 2,
        vtStorage = 3,
        vtInputStorage = 4,
        vtStreamContainer = 5
    }

    /// <summary>
    /// sfsSuccess is 0; the others follow in order from 1.
    /// </summary>
    public enum SessionFinishState : int
    {
        sfsSuccess = 0,
        sfsError,
        sfsSuccessWithLastProgress,
        sfsNotStarted,
        sfsStopped,
        sfsSuccessWithStatus
    }

    public enum AdvancedSaType : int
    {
        Windows = 0
    }

    /// <summary>
    /// Kinds of native failure, positional from neUnknownError = 0. The order differs from
    /// NativeStatus, so the two enums cannot be cast into each other.
    /// </summary>
    public enum NativeExceptionType : int
    {
        neUnknownError,
        neBadAlloc,
        neStdException,
        neWrongParams,
        neWin32Fail,
        neNotSupported,
        neOIError,
        neStorageError,
        neGeneralNetworkError,
        neRequiredPluginSetings,
        neInterrupted,
        neOpenFailed,
        neWrongPassword,
        neInitError,
        neFileError,
        neCantMountNetworkDrive,
        neSharingViolation,
        neNotFound,
        neReadOnlyError
    }
    
	public enum VersionType: int
	{
		vtNone,
		vtFull,
        vtDongle,
        NETMASTER
	}

    /// <summary>
    /// Licence states, positional from Trial = 0; reordering changes every stored or transmitted
    /// value.
    /// </summary>
    public enum RegistrationStatus : int
    {
        Trial,
        KeyLicense,
        Dongle,
        Disabled,
        EKV,
        KeyCorrupted,
        FirstRunKey,
        DongleKeyDeleted,
        IACIS,
        NOIACIS,
        IACISDisabled,
        TrialManipulated,
        TemporaryKeyExpired,
        InvalidHardwareLicense,
        NoKey,
        Temporary,
        TemporaryNotAllowed,
        OK
    }
}
