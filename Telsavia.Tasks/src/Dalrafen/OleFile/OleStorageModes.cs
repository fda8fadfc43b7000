namespace Dalrafen.OleFile
{
    /// <summary>
    /// The structured storage access modes (STGM flags) that ModelType and StorageMode name.
    /// </summary>
    public static class OleStorage
    {
        public const int STGM_READ = 0x0;
        public const int STGM_WRITE = 0x1;
        public const int STGM_READWRITE = 0x2;
        public const int STGM_SHARE_DENY_NONE = 0x40;
        public const int STGM_SHARE_DENY_READ = 0x30;
        public const int STGM_SHARE_DENY_WRITE = 0x20;
        public const int STGM_SHARE_EXCLUSIVE = 0x10;
        public const int STGM_PRIORITY = 0x40000;
        public const int STGM_CREATE = 0x1000;
        public const int STGM_TRANSACTED = 0x10000;
    }
}
