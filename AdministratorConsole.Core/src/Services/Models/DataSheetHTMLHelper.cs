/*
 * Reads a datasheet's template file from the path that GetFilename returns, and can return the raw
 * text, only its style blocks, or HTML built by a builder chosen by the datasheet's exact runtime
 * type. It also builds URL strings for project artifact images. All methods are static and share
 * only the compiled style regex and the logger. The file-based RetrieveDatasheetTemplateHtml reads
 * the file and passes its text to the content-based overload.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;
using System.Web;
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Core.Services.Models
{
	public class DataSheetHTMLHelper
	{
		/// <summary>
		/// Lazy match, so each match covers a single style block. Singleline mode lets '.'
		/// match any line break.
		/// </summary>
		private static Regex _StylesMarkers = new Regex(@"<style(.*?)>(.*?)</style>", RegexOptions.Singleline);
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Get Template Contents
		public static string GetTemplateContents(IDataSheet datasheet)
		{
			String sTemplateFile = datasheet.GetFilename();
			// A null, empty or whitespace-only filename returns an empty string without touching
			// the disk, as does a path with no existing file.
			if (sTemplateFile != null && sTemplateFile.Trim().Length > 0)
			{
				if (File.Exists(sTemplateFile))
				{
					return File.ReadAllText(sTemplateFile);
				}
				else
				{
					return "";
				}
			}
			else
			{
				return "";
			}
		}
		#endregion

		#region Retrieve Template Html Styles
		public static string RetrieveTemplateHtmlStyles(IDataSheet datasheet)
		{
			string content = "";
			String sTemplateFile = datasheet.GetFilename();
			if (sTemplateFile != null && File.Exists(sTemplateFile))
			{
				String sTemplateHTML = File.ReadAllText(sTemplateFile);
				// Matched blocks are joined in document order with their tags kept, so two style
				// blocks come back directly after each other and no match yields an empty string.
				foreach (Match m in _StylesMarkers.Matches(sTemplateHTML))
				{
					content += m.Value;
				}
			}

			return content;
		}
		#endregion

		#region Retrieve DataSheet Template HTML

		public static String RetrieveDatasheetTemplateHtml(IDataSheet datasheet, bool isEdit = false, List<FormField> fields = null)
		{
			string filename = datasheet.GetFilename();
			if (!string.IsNullOrWhiteSpace(filename) && File.Exists(filename))
			{
				string htmlContents = File.ReadAllText(filename);
				return RetrieveDatasheetTemplateHtml(datasheet, htmlContents, isEdit, fields);
			}
			else
			{
				// The empty result here looks the same to callers as the empty result for a
				// datasheet type with no builder.
				_Log.Error("The specified datasheet template filename does not exist: " + filename);
				return string.Empty;
			}
		}

		public static String RetrieveDatasheetTemplateHtml(IDataSheet datasheet, string templateContent, bool isEdit = false, List<FormField> fields = null)
		{
			IDatasheetHTMLBuilder htmlBuilder = null;
			// These checks compare exact types, so a subclass of any listed type matches none of
			// them and gets an empty string.
			if (datasheet.GetType() == typeof(GenericDataSheet))
			{
				htmlBuilder = new GenericDatasheetHTMLBuilder((GenericDataSheet)datasheet);
			}
			if (datasheet.GetType() == typeof(GenericInstanceDataSheet))
			{
				htmlBuilder = new GenericInstanceDatasheetHTMLBuilder((GenericInstanceDataSheet)datasheet);
			}
			else if (datasheet.GetType() == typeof(AreaDataSheet))
			{
				htmlBuilder = new AreaDatasheetHTMLBuilder((AreaDataSheet)datasheet);
			}
			else if (datasheet.GetType() == typeof(SpaceDataSheet))
			{
				htmlBuilder = new SpaceDatasheetHTMLBuilder((SpaceDataSheet)datasheet);
			}
			else if (datasheet.GetType() == typeof(RoomDataSheet))
			{
				htmlBuilder = new RoomDatasheetHTMLBuilder((RoomDataSheet)datasheet);
			}
			else if (datasheet.GetType() == typeof(RoomTypeDataSheet))
			{
				htmlBuilder = new DatasheetHTMLBuilder.RoomTypeDatasheetHTMLBuilder((RoomTypeDataSheet)datasheet);
			}
			else if (datasheet.GetType() == typeof(RoomReqDataSheet))
			{
				htmlBuilder = new DatasheetHTMLBuilder.RoomReqDatasheetHTMLBuilder((RoomReqDataSheet)datasheet);
			}
			else if (datasheet.GetType() == typeof(RoomConsolidatedDataSheet))
			{
				// This builder gets the datasheet without a cast, unlike the other builders.
				htmlBuilder = new DatasheetHTMLBuilder.RoomConsolidatedDataSheetHtmlBuilder(datasheet);
			}

			if (htmlBuilder != null)
			{
				return htmlBuilder.RetrieveDatasheetTemplateHtml(templateContent, isEdit, fields);
			} else {
				return string.Empty;
			}
		}
		#endregion
		#region Methods

		public static string GetFamilyURL(string projectId, string projectName, string familyTypeId)
		{
			// For projectId "7" and familyTypeId "9", the result is
			// "/CentralAdministrator/RevitFile/GetNotifyingImage/7/" plus the encoded path plus
			// "9.jpg". The family type id is appended without encoding.
			return "/CentralAdministrator/RevitFile/GetNotifyingImage/" + projectId + "/" + GetProjectArtifactPath(projectName, "_FamilyImages#Family-") + familyTypeId + ".jpg";
		}

		public static string GetProjectArtifactPath(string projectName, string subfolder = "")
		{
			// The string is encoded twice, so each '#' first becomes %23 and then %2523, and
			// "#Projects#A#" becomes "%2523Projects%2523A%2523".
			return HttpUtility.UrlEncode(HttpUtility.UrlEncode("#Projects#" + projectName + "#" + subfolder));
		}

		#endregion
	}
}
