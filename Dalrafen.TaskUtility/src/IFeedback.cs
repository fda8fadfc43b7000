/*
 * Receives progress text, either appended to a log or shown as the current status.
 */
namespace Dalrafen.TaskUtility
{
    public interface IFeedback
    {
        void AddToLog(string msg);

        void UpdateStatus(string msg);
    }
}
