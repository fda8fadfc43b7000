namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// What a model scan looks at: its starting folder and the file types it keeps.
    /// </summary>
    public interface ISearchParameters
    {
        string FolderId { get; }
        string FolderName { get; }
        void InitFolders(string id, string name, string fullFolderName = "");
        bool HasFileType(string ft);
    }
}
