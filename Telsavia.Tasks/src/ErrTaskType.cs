namespace Telsavia.Tasks
{
    /// <summary>
    /// What the "Erroring Task Cleanup Alert" setting does with repeatedly failing scheduled tasks:
    /// warn about them, or also disable them.
    /// </summary>
    public enum ErrTaskType
    {
        Warning,
        Disable
    }
}
