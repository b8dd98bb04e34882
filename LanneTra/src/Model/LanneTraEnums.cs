using System;
using System.Drawing;
using dorlafen.Interfaces;
using static LanneTra.Utils.TimeZones;

namespace LanneTra.Model
{
    /// <summary>
    /// Stored as int, so members are positional: Local is 0 and inserting a member shifts every
    /// later value.
    /// </summary>
    public enum TimeConvertionType : int
    {
        Local,
        GTM,
        UserDefined
    }

    /// <summary>
    /// Application-wide display, task pool, date, search, hash, thumbnail and temp folder settings.
    /// </summary>
    public interface IConfig
    {
        #region Color
            Color DefaultItemColor { get; set; }

            Font DefaultFont{ get; set; }

            Color DefaultBackgroundColor { get; set; }

            Color IndexedItemColor { get; set; }

            Color HashedItemColor { get; set;}
            Color DeletedItemColor {get; set;}
            Color EmbeddedEvidenceItemColor {get; set;}
            Color MissingItemColor {get; set;}
            Color CompressedItemColor {get; set;}
            Color AddedAfterIndexingItemColor {get; set;}
            Color InvalidExtensionItemColor {get; set;}

            Color TextViewerTextColor { get; set; }
            Color HexViewerTextColor { get; set; }
            Color EMailDataViewerTextColor { get; set; }
            Color RtfDataViewerTextColor { get; set; }

            Color NotAvailableItemColor { get; set; }
            Color NotExistItemColor { get; set; }

            /// <summary>
            /// FontFactor is read-only and is expected to follow from FontSize.
            /// </summary>
            FontSizeType FontSize {get;set;}
            float FontFactor {get;}

            /// <summary>
            /// Changing a colour property does not raise this event by itself; callers raise it
            /// through OnColorOptionsChanged.
            /// </summary>
            event ColorOptionsChangedDelegate ColorOptionsChanged;
            void OnColorOptionsChanged();

            /// <summary>
            /// Callers raise this through OnFontSizeOptionsChanged after changing FontSize.
            /// </summary>
            event FontSizeOptionsChangedDelegate FontSizeOptionsChanged;
            void OnFontSizeOptionsChanged();
        #endregion

        #region Tasks
            /// <summary>
            /// The sizes of the two local task pools used for priority work and ordinary work.
            /// </summary>
            int LocalPriorityPoolSize {get;set;}
            int LocalWorkPoolSize {get;set;}
        #endregion

        #region DateTime
            string DateTimeFormat { get; set; }
            /// <summary>
            /// Selects how displayed times are converted; PrefferedTimeZone is used with
            /// UserDefined.
            /// </summary>
            TimeConvertionType TimeConvertion { get; set;}
            ZoneInfo PrefferedTimeZone { get; set; }
        #endregion

        #region Search
            /// <summary>
            /// Upper limits for search output; SearchMaxHitResults is unsigned and 64-bit, so it
            /// cannot be negative.
            /// </summary>
            int SearchHitsMaxCounter { get; set; }
            int SearchPlacesMaxCounter { get; set; }
            ulong SearchMaxHitResults { get; set; }
        #endregion
    
        #region SendInterval
            int SendInterval { get; set; }
        #endregion

        #region Options
            ILogOptions LogOptions {get;}
        #endregion

        #region Hashes
            /// <summary>
            /// Read-only list of the default hash database names.
            /// </summary>
            string[] DefaultHashesDatabasesWithRecommened { get; }

            HashDatabaseInfo DefaultNistDatabase { get; set; }

            HashDatabaseInfo DefaultWetstoneDatabase { get; set; }
        #endregion

        #region Thumbnails

            /// <summary>
            /// Thumbnail limits are read-only here and can only be changed by the implementation.
            /// </summary>
            int ThumbnailsMaxCountToAdd { get; }

            int ThumbnailsPageSize { get; }

            int ThumbnailsSendLimit { get; }
        #endregion

        #region Temp folders

        string TempFolder { get; set; }

        #endregion

        #region Use Separate Process

        bool UseSeparateProcess { get; set; }

        bool EnableTaskQueue { get; set; }

        #endregion

        #region Types

        bool EnableTypesTreeUpdate { get; set; }

        #endregion

        #region Extension checker

        bool UseExtensionChecker { get; set; }

        #endregion

    }

    public delegate void LogOptionsChangedDelegate();

    /// <summary>
    /// Logging switches with a string form produced by Serialize.
    /// </summary>
    public interface ILogOptions
    {
        bool EnableFullLogging { get; set; }

        bool EnableExtendedLogging { get; set; }

        string Serialize();

        /// <summary>
        /// Subscribers are notified only when OnLogOptionsChanged is called.
        /// </summary>
        event LogOptionsChangedDelegate LogOptionsChanged;

        void OnLogOptionsChanged();
    }
}
