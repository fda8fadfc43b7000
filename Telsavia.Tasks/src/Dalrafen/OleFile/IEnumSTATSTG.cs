/*
 * Declares, for interop, the standard COM enumerator over storage element descriptions, as
 * returned by IStorage.EnumElements.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Dalrafen.OleFile
{
    [ComImport]
    [Guid("0000000d-0000-0000-c000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumSTATSTG
    {
        /// <summary>
        /// With PreserveSig the HRESULT is returned as a uint instead of being thrown. It is
        /// S_FALSE when fewer than celt items are fetched, so loops should stop on pceltFetched.
        /// </summary>
        [PreserveSig]
        uint Next(
            uint celt,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)]
            System.Runtime.InteropServices.ComTypes.STATSTG[] rgelt,
            out uint pceltFetched);
        /// <summary>
        /// Skip, Reset and Clone omit PreserveSig, so a failing HRESULT from them is thrown as an
        /// exception.
        /// </summary>
        void Skip(uint celt);
        void Reset();
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumSTATSTG Clone();
    }
}
