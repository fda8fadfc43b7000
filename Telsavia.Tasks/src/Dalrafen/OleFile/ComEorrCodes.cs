/*
 * Lists COM structured storage failure codes as unsigned HRESULT values, so a failed storage call
 * can be matched by number. The Description attributes give readable text for most of them.
 */
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Dalrafen.OleFile
{
    public enum ComEorrCodes : uint
    {
        /// <summary>
        /// Reading the Description attribute by reflection gives the message to show; members
        /// without the attribute have no such text.
        /// </summary>
        [Description("Access Denied")]
        STG_E_ACCESSDENIED = 0x80030005,

        [Description("File Already Exists")]
        STG_E_FILEALREADYEXISTS = 0x80030050,

        [Description("Insufficient memory")]
        STG_E_INSUFFICIENTMEMORY = 0x80030008,

        [Description("Invalid Flag")]
        STG_E_INVALIDFLAG = 0x800300ff,

        [Description("Invalid Name")]
        STG_E_INVALIDNAME = 0x800300fc,

        [Description("Invalid Pointer")]
        STG_E_INVALIDPOINTER = 0x80030009,

        /// <summary>
        /// The lock and share violations both read "File Locked", so their descriptions cannot tell
        /// the two apart.
        /// </summary>
        [Description("File Locked")]
        STG_E_LOCKVIOLATION = 0x80030021,

        [Description("File Locked")]
        STG_E_SHAREVIOLATION = 0x80030020,

        [Description("Too Many Open Files")]
        STG_E_TOOMANYOPENFILES = 0x80030004,

        // These are copied manually from the enum type COM_HRESULT
        STG_E_INVALIDFUNCTION = 0x80030001,
        STG_E_INVALIDPARAMETER = 0x80030057,
        STG_E_REVERTED = 0x80030102,
    }
}
