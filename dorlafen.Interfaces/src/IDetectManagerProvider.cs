/*
 * Exposes an IDetectManager through a read-only property.
 */
namespace dorlafen.Interfaces
{
    public interface IDetectManagerProvider
    {
        IDetectManager DetectManager { get; }
    }
}
