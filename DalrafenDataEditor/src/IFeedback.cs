namespace DalrafenDataEditor
{
    /// <summary>
    /// Receives the Controller's status lines (ShowStatus) and messages for the user (ShowMessage).
    /// </summary>
    public interface IFeedback
    {
        void ShowStatus(string msg);

        void ShowMessage(string msg);
    }
}
