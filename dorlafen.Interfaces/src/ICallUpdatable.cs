/*
 * The Update event carries suppress and waitForAll flags; the flagless delegate type is not used
 * by this interface.
 */
namespace dorlafen.Interfaces
{
    public interface ICallUpdatable
    {
        event ICallUpdatableFlagDelegate Update;
    }

    public delegate void ICallUpdatableDelegate(ICallUpdatable self);
    public delegate void ICallUpdatableFlagDelegate(ICallUpdatable self, bool suppress, bool waitForAll);
}
