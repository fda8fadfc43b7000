namespace TaskActions
{
    /// <summary>
    /// How a Box target folder is given: a path relative to the root, an enterprise "files" URL,
    /// or a shared "folder" link.
    /// </summary>
    public enum BoxTargetType
    {
        Relative,
        FreeURL,
        SubscriptionURL
    }
}
