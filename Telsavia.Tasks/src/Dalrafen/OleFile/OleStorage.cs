/*
 * Defines flag sets for compound storage: commit options (STGC), file formats (STGFMT), and access
 * and sharing modes that reuse the STGM constants declared on OleStorage. StorageMode is marked
 * Flags, so one value can carry an access mode and a sharing mode together.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using Dalrafen.ModelStorage;
using IStorage = Dalrafen.OleFile.IStorage;

namespace Dalrafen.OleFile
{
    /// <summary>
    /// The values are powers of two and are meant to be cast to uint for IStorage.Commit.
    /// </summary>
    public enum STGC
    {
        STGC_DEFAULT = 0,
        STGC_OVERWRITE = 1,
        STGC_ONLYIFCURRENT = 2,
        STGC_DANGEROUSLYCOMMITMERELYTODISKCACHE = 4,
        STGC_CONSOLIDATE = 8,
    }
    public enum STGFMT
    {
        STGFMT_STORAGE = 0,
        STGFMT_FILE = 3,
        STGFMT_ANY = 4,
        STGFMT_DOCFILE = 5,
    }
    /// <summary>
    /// These values match StorageMode but without Transacted or the Flags attribute, so combined
    /// values print as numbers.
    /// </summary>
    public enum ModelType
    {
        Read = OleStorage.STGM_READ,
        Write = OleStorage.STGM_WRITE,
        ReadWrite = OleStorage.STGM_READWRITE,
        ShareDenyNone = OleStorage.STGM_SHARE_DENY_NONE,
        ShareDenyRead = OleStorage.STGM_SHARE_DENY_READ,
        ShareDenyWrite = OleStorage.STGM_SHARE_DENY_WRITE,
        ShareExclusive = OleStorage.STGM_SHARE_EXCLUSIVE,
        Priority = OleStorage.STGM_PRIORITY,
        Create = OleStorage.STGM_CREATE
    }
    /// <summary>
    /// A typical open mode is Read combined with ShareDenyWrite, both in one value.
    /// </summary>
    [Flags]
    public enum StorageMode
    {
        Read = OleStorage.STGM_READ,
        Write = OleStorage.STGM_WRITE,
        ReadWrite = OleStorage.STGM_READWRITE,
        ShareDenyNone = OleStorage.STGM_SHARE_DENY_NONE,
        ShareDenyRead = OleStorage.STGM_SHARE_DENY_READ,
        ShareDenyWrite = OleStorage.STGM_SHARE_DENY_WRITE,
        ShareExclusive = OleStorage.STGM_SHARE_EXCLUSIVE,
        Priority = OleStorage.STGM_PRIORITY,
        Create = OleStorage.STGM_CREATE,
        /// <summary>
        /// Transacted makes changes wait for Commit, and Revert undoes them.
        /// </summary>
        Transacted = OleStorage.STGM_TRANSACTED
    }
}
