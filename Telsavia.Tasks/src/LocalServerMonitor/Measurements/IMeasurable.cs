namespace LocalServerMonitor.Measurements
{
    /// <summary>
    /// One local measurement (a performance counter or a ping) that the alert manager samples
    /// every Interval seconds.
    /// </summary>
    public interface IMeasurable
    {
        string Name { get; set; }
        string TargetServer { get; }
        int Interval { get; }
        float GetValue();
    }
}
