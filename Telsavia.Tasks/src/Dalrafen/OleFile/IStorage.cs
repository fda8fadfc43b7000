/*
 * Declares the standard COM IStorage interface so managed code can open and edit the streams and
 * substorages of a compound file. The members must stay in this order, because a ComImport
 * interface maps to the native vtable by declaration order. Names are marshalled as wide strings,
 * and the reserved arguments must be passed as zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Dalrafen.OleFile
{
    [ComImport]
    [Guid("0000000b-0000-0000-c000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStorage
    {
        void CreateStream([MarshalAs(UnmanagedType.LPWStr)]string pwcsName, uint grfMode, uint reserved1, uint reserved2, out IStream ppstm);
        /// <summary>
        /// ppstm receives a COM stream that holds a native reference until it is released.
        /// </summary>
        void OpenStream([MarshalAs(UnmanagedType.LPWStr)]string pwcsName, IntPtr reserved1, uint grfMode, uint reserved2, out IStream ppstm);
        void CreateStorage([MarshalAs(UnmanagedType.LPWStr)]string pwcsName, uint grfMode, uint reserved1, uint reserved2, out IStorage ppstg);
        /// <summary>
        /// pstgPriority and snbExclude are normally passed as null and IntPtr.Zero.
        /// </summary>
        void OpenStorage([MarshalAs(UnmanagedType.LPWStr)]string pwcsName, IStorage pstgPriority, uint grfMode, IntPtr snbExclude, uint reserved, out IStorage ppstg);
        void CopyTo(uint ciidExclude, IntPtr rgiidExclude, IntPtr snbExclude, IStorage pstgDest);
        void MoveElementTo([MarshalAs(UnmanagedType.LPWStr)]string pwcsName, IStorage pstgDest, [MarshalAs(UnmanagedType.LPWStr)]string pwcsNewName, uint grfFlags);
        // non transacted: flags could be
        // STGC_OVERWRITE Overwrite any data  v8
        // STGC_ONLYIFCURRENT Overwrite current data  v8 & v7
        // read-only: STGC_DEFAULT Will return an error code  v8 & v7
        // STGC_CONSOLIDATE Consolidate data v8 ?
        void Commit(uint grfCommitFlags);
        /// <summary>
        /// Revert discards the changes since the last Commit; it only has an effect on storages
        /// opened in transacted mode.
        /// </summary>
        void Revert();
        /// <summary>
        /// The enumerator from EnumElements is read with IEnumSTATSTG.Next.
        /// </summary>
        void EnumElements(uint reserved1, IntPtr reserved2, uint reserved3, out IEnumSTATSTG ppEnum);
        void DestroyElement([MarshalAs(UnmanagedType.LPWStr)]string pwcsName);
        void RenameElement([MarshalAs(UnmanagedType.LPWStr)]string pwcsOldName, [MarshalAs(UnmanagedType.LPWStr)]string pwcsNewName);
    }
}
