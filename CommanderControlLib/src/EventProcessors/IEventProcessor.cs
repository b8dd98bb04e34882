namespace CommanderControlLib.EventProcessors
{
    /// <summary>
    /// An event processor subscribes to the events it handles at Hook and leaves them at Unhook.
    /// </summary>
    public interface IEventProcessor
    {
        void Hook();

        void Unhook();
    }
}
