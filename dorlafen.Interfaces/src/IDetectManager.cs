/*
 * Starts and stops detection and raises DetectFinished, which carries no arguments.
 */
namespace dorlafen.Interfaces
{
    public interface IDetectManager
    {
        event DetectFinishedDelegate DetectFinished;
        void StartDetection();
        void StopDetection();
    }

    public delegate void DetectFinishedDelegate();
}
