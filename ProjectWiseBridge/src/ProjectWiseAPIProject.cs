namespace ProjectWiseBridge
{
	using System;

	/// <summary>
	/// Passed by value to native calls, so field order and types set the layout the native side
	/// reads; keep colCount before pBindCols.
	/// </summary>
	public struct AABINDREQ
	{
	   uint colCount;
	   /// <summary>
	   /// Points to colCount AASQLBINDCOL entries that must stay alive while the native call uses
	   /// them.
	   /// </summary>
	   IntPtr pBindCols;

	   public AABINDREQ(uint uiColCount, IntPtr ipBindCols)
	   {
		  this.colCount = uiColCount;
		  this.pBindCols = ipBindCols;
	   }
	}

	/// <summary>
	/// Describes one result column's C type and buffer length.
	/// </summary>
	public partial struct AASQLBINDCOL
	{
	   public int sqlctype;
	   public uint buflen;

	   public AASQLBINDCOL(int isqlctype, uint uibuflen)
	   {
		  this.sqlctype = isqlctype;
		  this.buflen = uibuflen;
	   }
	}

	public class ProjectWiseAPIConst
	{
	   public const string AADMS_DMSUSER = "D";
	   public const string AADMS_NTUSER = "W";
	   public const int AADMS_MGRTYPE_USER = 1;
	   public const int AADMS_MGRTYPE_GROUP = 2;
	   public const int AADMS_MGRTYPE_USERLIST = 3;
	   public const int AADMS_MGRTYPE_ALLUSERS = 4;

	   public const int AALOGIN_NO_DS_SELECT = 2;//No dataware house selection dialog
	   public const int AALOGIN_PASSWD_NOT_REQUIRED = 4;//No password is required
	   public const int AALOGIN_SILENT = 0x20;//Do not show any error dialogs
	   public const int AALOGIN_PASSWD_DONT_ASK_VERIFY = 0x40;
	   //Do not ask for the new password verification when changing password.
	   public const int AALOGIN_REUSE_SESSION = 0x100;
	   public const int AALOGIN_NO_USER_CHANGE = 0x200;//Do not allow the user to change login
	   /// <summary>
	   /// Flag values are single bits and are meant to be combined with bitwise OR.
	   /// </summary>
	   public const int AALOGIN_ADMINISTRATIVE = 0x010000;
	   public const int AALOGIN_ADMIN = 0x2000000;

	   public const int AAAPI_MAX_CRYPTED_PASSWORD_LEN = 256;
	   public const int AAAPI_MAX_FILENAME = 260;
	   public const int AADMS_BUFSIZE_COOKIE = 1024;
	   public const int AADMS_BUFSIZE_DSNAME = 256;
	   /// <summary>
	   /// Unlike its neighbours, this buffer holds 1026 characters, not 256.
	   /// </summary>
	   public const int AADMS_BUFSIZE_HOSTNAME = 1026;
	   public const int AADMS_BUFSIZE_PASSWORD = 256;
	   public const int AADMS_BUFSIZE_SCHEMA = 256;
	   public const int AADMS_BUFSIZE_USERNAME = 256;
	   // options for use in AADmsDocumentCheckOut()
	   public const uint AADMSDOCCREF_NO_ATTR_RECORD = 0x0001;

	   // options values to be set in the ProjAtrrs.mask field for use in AADmsProject*() functions
	   public const uint AADMSPROJF_PROJECTID = 0x00000001;
	   /// <summary>
	   /// Bits select which project fields are read or changed; they can be ORed together.
	   /// </summary>
	   public const uint AADMSPROJF_ENVID = 0x00000002;
	   public const uint AADMSPROJF_PARENTID = 0x00000004;
	   public const uint AADMSPROJF_STORAGEID = 0x00000008;
	   public const uint AADMSPROJF_MANAGERID = 0x00000010;
	   public const uint AADMSPROJF_TYPEID = 0x00000020;
	   public const uint AADMSPROJF_WORKFLOW = 0x00000040;
	   public const uint AADMSPROJF_NAME = 0x00000080;
	   public const uint AADMSPROJF_DESC = 0x00000100;
	   /// <summary>
	   /// 0x00000200 is skipped here.
	   /// </summary>
	   public const uint AADMSPROJF_MGRTYPE = 0x00000400;
	   public const uint AADMSPROJF_WSPACEPROFID = 0x00000800;
	}
}
