namespace CommanderControlLib.EventProcessors
{
    /// <summary>
    /// The viewer buttons of the main tool bar, read and set by the event processors.
    /// </summary>
    public interface IToolButtonValues
    {
        bool HexChecked { get; set; }

        bool TextChecked { get; set; }

        bool FileViewerChecked { get; }

        bool EmailChecked { get; }

        bool ThumbnailsChecked { get; }

        bool ThumbnailsVisible { get; set; }
    }
}
