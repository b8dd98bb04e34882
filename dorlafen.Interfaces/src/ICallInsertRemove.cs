/*
 * Insert and Remove events both pass the object raising them to handlers.
 */
namespace dorlafen.Interfaces
{
    public interface ICallInsertRemove
    {
        event ICallInsertRemoveDelegate Insert;
        event ICallInsertRemoveDelegate Remove;
    }

    public delegate void ICallInsertRemoveDelegate(ICallInsertRemove item);
}
