using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers;
using AdministratorConsole.Core.Services.Models.SpaceProgramming;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace AdministratorConsole.Core.Services.Models
{

    public class RoomDatasheetHTMLBuilder : IDatasheetHTMLBuilder
    {
        private static Regex _StoredProcReplaceMarkers = new Regex("Room\\{(.+?)\\}");

        private static Regex _ReplaceMarkers = new Regex(@"\[([^\]]+):(.+?)\]");

        private static Regex _ItemMaskSearcher = new Regex("\\((.*?)\\)");

        private static Regex _RoomIdPattern = new Regex(@"[-0-9]+:[0-9]+");

        private RoomDataSheet _datasheet;

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private HashSet<string> _mappedFields = new HashSet<string>();

        public RoomDatasheetHTMLBuilder(RoomDataSheet datasheet)
        {
            this._datasheet = datasheet;
        }

        public string RetrieveDatasheetTemplateHtml(string templateContent, bool isEdit = false, List<FormField> fields = null)
        {
            _Log.Debug("Starting template marker replacements");
            // this cache will reduce the number of hits to the DB for the same 
            // datatables.
            var storedProcCache = new Dictionary<string, DataTable>();

            var programSelections = new ProgramSelections();
            programSelections.Level = _datasheet.GetSelections("Level");
            programSelections.FunctionalArea = _datasheet.GetSelections("FunctionalArea");
            programSelections.Department = _datasheet.GetSelections("Department");
            programSelections.Scenario = _datasheet.GetSelections("Scenario");
            programSelections.RoomType = _datasheet.GetSelections("RoomType");
            var parameters = _datasheet.GetProgramParameters();

            foreach (var regexMatch in _ReplaceMarkers.Matches(templateContent))
            {

                try
                {

                    string mark = ((Match)regexMatch).Value.Replace("[", "").Replace("]", "");
                    if (mark.Split(':').Count() > 0)
                    {
                        string itemName;
                        string itemReplaceValue;
                        var keyword = mark.Split(':').First();
                        _Log.Debug("Attempting marker replace for " + mark);
                        switch (keyword.Trim().ToLower())
                        {
                            case "room":
                                itemName = mark.Split(':').Last();
                                itemReplaceValue = "[ERROR]";
                                if (fields != null && fields.Any())
                                {
                                    var field = fields.FirstOrDefault(x => x.Title == itemName);
                                    if (field != null)
                                    {
                                        var dataType = field.DataType.Trim().ToLower();
                                        if (field.ReadOnly || _mappedFields.Contains(mark))
                                        {
                                            itemReplaceValue = _datasheet.GetRoomItem(itemName);
                                        }
                                        else
                                        {
                                            _mappedFields.Add(mark);
                                            itemReplaceValue = BuildFormFields(itemReplaceValue, field, dataType);
                                        }
                                    }
                                    else
                                    {
                                        //this may be a specific ID.
                                        if (_ItemMaskSearcher.Match(itemName).Success)
                                        {
                                            itemReplaceValue = _datasheet.GetRoomDataItem(itemName.Replace(_ItemMaskSearcher.Match(itemName).Value, ""), _ItemMaskSearcher.Match(itemName).Value.Replace("(", "").Replace(")", ""));
                                        }
                                        else
                                        {
                                            itemReplaceValue = _datasheet.GetRoomItem(itemName);
                                        }
                                    }
                                }
                                else
                                {
                                    if (_ItemMaskSearcher.Match(itemName).Success)
                                    {
                                        itemReplaceValue = _datasheet.GetRoomDataItem(itemName.Replace(_ItemMaskSearcher.Match(itemName).Value, ""), _ItemMaskSearcher.Match(itemName).Value.Replace("(", "").Replace(")", ""));
                                    }
                                    else
                                    {
                                        itemReplaceValue = _datasheet.GetRoomItem(itemName);
                                    }
                                }

                                templateContent = templateContent.ReplaceFirst(((Match)regexMatch).Value, itemReplaceValue);
                                break;
                            case "space":
                                itemName = mark.Split(':').Last();
                                itemReplaceValue = "[ERROR]";
                                DataRow xrow = null;
                                var sSpaceId = mark.Split(':');
                                var specificSpaceIndicated = false;
                                if (sSpaceId.Length == 3)
                                {
                                    xrow = _datasheet.GetRelatedSpace(sSpaceId[1]);
                                    specificSpaceIndicated = true;
                                }
                                else
                                {
                                    xrow = _datasheet.GetRelatedSpace();
                                }

                                if (xrow == null)
                                {
                                    itemReplaceValue = "[SPACE NOT FOUND]";
                                }
                                else
                                {


                                    if (_ItemMaskSearcher.Match(itemName).Success)
                                    {
                                        itemReplaceValue = _datasheet.GetSpaceDataItem(itemName.Replace(_ItemMaskSearcher.Match(itemName).Value, ""), _ItemMaskSearcher.Match(itemName).Value.Replace("(", "").Replace(")", ""), xrow);
                                    }
                                    else
                                    {
                                        itemReplaceValue = _datasheet.GetSpaceDataItem(itemName, "", xrow);
                                    }

                                    if (!specificSpaceIndicated && _datasheet.GetRelatedSpaceCount() > 1)
                                    {
                                        itemReplaceValue += " *";
                                    }
                                }

                                templateContent = templateContent.Replace(((Match)regexMatch).Value, itemReplaceValue);
                                break;
                            case "project":
                                itemName = mark.Split(':').Last();

                                var projectRegEx = new Regex("\\((.*?)\\)");
                                itemReplaceValue = "[ERROR]";
                                if (projectRegEx.Match(itemName).Success)
                                {
                                    itemReplaceValue = _datasheet.GetProjectDataItem(itemName.Replace(projectRegEx.Match(itemName).Value, ""), projectRegEx.Match(itemName).Value.Replace("(", "").Replace(")", ""));
                                }
                                else
                                {
                                    itemReplaceValue = _datasheet.GetProjectItem(itemName);
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, itemReplaceValue);
                                break;
                            case "level":
                                itemName = mark.Split(':').Last();

                                var levelRegEx = new Regex("\\((.*?)\\)");
                                itemReplaceValue = "[ERROR]";
                                if (levelRegEx.Match(itemName).Success)
                                {
                                    itemReplaceValue = _datasheet.GetLevelDataItem(itemName.Replace(levelRegEx.Match(itemName).Value, ""), levelRegEx.Match(itemName).Value.Replace("(", "").Replace(")", ""));
                                }
                                else
                                {
                                    itemReplaceValue = _datasheet.GetLevelItem(itemName);
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, itemReplaceValue);
                                break;
                            case "ceiling":
                                itemName = mark.Split(':').Last();
                                itemReplaceValue = "[ERROR]";
                                if (_ItemMaskSearcher.Match(itemName).Success)
                                {
                                    itemReplaceValue = _datasheet.GetCeilingDataItem(itemName.Replace(_ItemMaskSearcher.Match(itemName).Value, ""), _ItemMaskSearcher.Match(itemName).Value.Replace("(", "").Replace(")", ""));
                                }
                                else
                                {
                                    itemReplaceValue = _datasheet.GetCeilingItem(itemName);
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, itemReplaceValue);
                                break;
                            case "categorycontents":

                                var reCat = new Regex("(.*?):(.*?):(.*?)");
                                Match catMatch = reCat.Match(mark);

                                var reCatHead = new Regex("(.*?):(.*?):(.*?):(.*?)");
                                Match catHeadMatch = reCatHead.Match(mark);

                                if ((!catMatch.Success && !catHeadMatch.Success) || (mark.Split(':').Count() != 3 && mark.Split(':').Count() != 4))
                                {
                                    break;
                                }
                                string category = "";
                                string rooms = "";
                                string headers = "";
                                if (mark.Split(':').Count() == 3)
                                {
                                    rooms = mark.Split(':')[1];
                                    headers = mark.Split(':')[2];
                                }
                                else if (mark.Split(':').Count() == 4)
                                {
                                    category = mark.Split(':')[1];
                                    rooms = mark.Split(':')[2];
                                    headers = mark.Split(':')[3];
                                }

                                string categoryContent = string.Empty;

                                var roomReportHeaders = ReportHeader.Parse(headers);
                                var groupByRe = new Regex("count\\((.*?)\\)", RegexOptions.IgnoreCase);
                                if (groupByRe.Match(headers).Success)
                                {
                                    //build new Report Hdaer list with column to group by.

                                    var newRoomReportHeaders = new List<ReportHeader>();
                                    string groupByColName = "";
                                    foreach (var header in roomReportHeaders)
                                    {
                                        if (!groupByRe.Match(header.FullValue).Success)
                                        {
                                            newRoomReportHeaders.Add(header);
                                        }
                                        else
                                        {
                                            newRoomReportHeaders.Add(new ReportHeader(header.FullValue.Replace("Count(", "").Replace("count(", "").Replace("COUNT(", "").Replace(")", ""), header.GetOriginalDisplayHeader()));
                                            groupByColName = header.FullValue.Replace("Count(", "").Replace("count(", "").Replace("COUNT(", "").Replace(")", "");
                                        }
                                    }

                                    DataTable roomContents = null;
                                    if (!string.IsNullOrEmpty(category))
                                    {
                                        //cleans the filter
                                        category = DatasheetHelper.CleanFilter(category);
                                        roomContents = _datasheet.GetRoomContentsData(rooms.Split(','), newRoomReportHeaders, category);
                                    }
                                    else
                                    {
                                        roomContents = _datasheet.GetRoomContentsData(rooms.Split(','), newRoomReportHeaders);
                                    }

                                    if (roomContents != null && roomContents.Rows.Count > 0)
                                    {
                                        var headerNames = new List<string>();
                                        foreach (var header in newRoomReportHeaders)
                                        {
                                            if (header.CleanValue == groupByColName)
                                                continue;
                                            headerNames.Add(header.CleanValue);
                                        }

                                        categoryContent = DatasheetHelper.RenderDataTableToHTML(DatabaseHelper.GroupDataTableBy(roomContents, string.Join(",", headerNames), groupByColName, groupByColName, "Count"), newRoomReportHeaders, "category", _datasheet.GetProjectId());
                                    }

                                }
                                else
                                {
                                    DataTable roomContents = null;
                                    if (!string.IsNullOrEmpty(category))
                                    {
                                        roomContents = _datasheet.GetRoomContentsData(rooms.Split(','), roomReportHeaders, category);
                                    }
                                    else
                                    {
                                        roomContents = _datasheet.GetRoomContentsData(rooms.Split(','), roomReportHeaders);
                                    }


                                    if (roomContents != null)
                                    {
                                        categoryContent = DatasheetHelper.RenderDataTableToHTML(roomContents, roomReportHeaders, "category", _datasheet.GetProjectId());
                                    }
                                }

                                templateContent = templateContent.Replace(((Match)regexMatch).Value, categoryContent);
                                break;
                            case "doorcontents":

                                var re = new Regex("(.*?):(.*?):(.*?)");
                                Match m = re.Match(mark);

                                var reDoorHead = new Regex("(.*?):(.*?):(.*?):(.*?)");
                                Match mDoorHead = reDoorHead.Match(mark);
                                var parms = mark.Split(':').Length;

                                if ((!m.Success && !mDoorHead.Success) || (parms != 3 && parms != 4))
                                {
                                    break;
                                }
                                string filter = null;
                                string doors = null;
                                string doorHeaders = null;
                                if (mDoorHead.Success)
                                {
                                    filter = mark.Split(':')[1];
                                    filter = DatasheetHelper.CleanFilter(filter);
                                    doors = mark.Split(':')[2];
                                    doorHeaders = mark.Split(':')[3];
                                }
                                else
                                {
                                    doors = mark.Split(':')[1];
                                    doorHeaders = mark.Split(':')[2];
                                }

                                var doorReportHeaders = new List<ReportHeader>();
                                string doorContents = string.Empty;
                                var doorHeaderSplit = doorHeaders.Split(',');
                                for (var t = 0; t < doorHeaders.Split(',').Length; t++)
                                {
                                    var split = doorHeaderSplit[t].Split('=');
                                    if (split.Count() == 2)
                                    {
                                        doorReportHeaders.Add(new ReportHeader(split[0], split[1]));
                                    }
                                }

                                var doorGroupByRe = new Regex("count\\((.*?)\\)", RegexOptions.IgnoreCase);

                                if (doorGroupByRe.Match(doorHeaders).Success)
                                {
                                    var newDoorReportHeaders = new List<ReportHeader>();
                                    string groupByColName = "";
                                    foreach (var header in doorReportHeaders)
                                    {
                                        if (!doorGroupByRe.Match(header.FullValue).Success)
                                        {
                                            newDoorReportHeaders.Add(header);
                                        }
                                        else
                                        {
                                            groupByColName = header.FullValue.Replace("Count(", "").Replace("count(", "").Replace("COUNT(", "").Replace(")", "");
                                            newDoorReportHeaders.Add(new ReportHeader(groupByColName, header.GetOriginalDisplayHeader()));
                                        }
                                    }

                                    DataTable doorResults = _datasheet.GetDoorContentsData(doors.Split(','), newDoorReportHeaders, filter);
                                    if (doorResults.Rows.Count > 0)
                                    {
                                        var doorExportHeaders = "";
                                        foreach (var header in newDoorReportHeaders)
                                        {
                                            if (header.CleanValue == groupByColName)
                                                continue;
                                            doorExportHeaders = doorExportHeaders + "," + header.CleanValue;
                                        }
                                        doorContents = DatasheetHelper.RenderDataTableToHTML(DatabaseHelper.GroupDataTableBy(doorResults, doorExportHeaders.Substring(1), groupByColName, groupByColName, "Count"), newDoorReportHeaders, "door", _datasheet.GetProjectId());
                                    }
                                }
                                else
                                {
                                    DataTable doorResults = _datasheet.GetDoorContentsData(doors.Split(','), doorReportHeaders, filter);
                                    doorContents = DatasheetHelper.RenderDataTableToHTML(doorResults, doorReportHeaders, "door", _datasheet.GetProjectId());
                                }



                                templateContent = templateContent.Replace(((Match)regexMatch).Value, doorContents);

                                break;
                            case "itemimage":
                                itemReplaceValue = "[ERROR]";
                                var sizes = mark.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                itemName = sizes[1];
                                if (isEdit && fields != null && fields.Any())
                                {
                                    itemReplaceValue = ImageChooserInputBuilder.BuildInputField(fields.FirstOrDefault(x => x.Title == itemName), _datasheet.GetRoomDataItem(itemName, string.Empty));
                                }
                                else
                                {
                                    string sizeStr = sizes.Length > 2 ? sizes[2] : "";
                                    string imgUrl = _datasheet.GetRoomDataItem(itemName, string.Empty);

                                    var itemImage = new StringBuilder();
                                    itemImage.Append("<img src=\"" + HttpUtility.HtmlEncode(imgUrl) + "\" ");

                                    var paramSets = sizeStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                                    for (int x = 0; x < paramSets.Length; x++)
                                    {
                                        var curSet = paramSets[x].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

                                        if (curSet.Length == 2)
                                        {
                                            itemImage.Append(curSet[0] + "=\"" + curSet[1] + "\" ");
                                        }

                                    }

                                    itemImage.Append("/>");

                                    itemReplaceValue = itemImage.ToString();
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, itemReplaceValue);
                                break;
                            case "relatedrooms":
                                var relatedRe = new Regex("(.*?):(.*?):(.*?)");
                                Match relatedMatch = relatedRe.Match(mark);

                                string relatedResult = "";
                                if (relatedMatch.Success && mark.Split(':').Count() == 3)
                                {
                                    string col = mark.Split(':')[1];
                                    string contents = mark.Split(':')[2];

                                    var relatedData = new List<string>();

                                    if (_datasheet.GetRoomContainsColumn(col))
                                    {
                                        string headerMatchCleaned = TextManipulationHelper.RemoveSpecialCharacters(contents);

                                        var matchingRooms = _datasheet.GetMatchingRoomsData(col);

                                        if (matchingRooms != null)
                                        {
                                            foreach (DataRow row in matchingRooms.Rows)
                                            {
                                                string result = contents;

                                                string[] headerValues = headerMatchCleaned.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                                for (int i = 0; i < headerValues.Length; i++)
                                                {
                                                    var headerValue = headerValues[i];
                                                    string headerName = headerValue.Trim();
                                                    if (row.Table.Columns.Contains(headerName))
                                                    {
                                                        result = result.Replace(headerValue, row[headerName].ToString());
                                                    }
                                                    else
                                                    {
                                                        _Log.Info("Specified column: " + headerName + " does not exist for related rooms");
                                                        result = result.Replace(headerValue, "ERROR");
                                                    }
                                                }
                                                relatedData.Add(result.Trim());
                                            }
                                        }
                                        relatedResult = string.Join(", ", relatedData.ToArray());
                                    }
                                    else
                                    {
                                        relatedResult = "[ERROR: Column " + col + " does not exist]";
                                    }
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, relatedResult);
                                break;
                            case "relatedroomcount":
                                var relRoomCountRe = new Regex("(.*?):(.*?)");
                                Match relRoomCountMatch = relRoomCountRe.Match(mark);

                                int relRoomCount = 0;
                                if (relRoomCountMatch.Success && mark.Split(':').Count() == 2)
                                {
                                    string col = mark.Split(':')[1];
                                    if (_datasheet.GetRoomContainsColumn(col))
                                    {
                                        var matchingRooms = _datasheet.GetMatchingRoomsData(col);
                                        if (matchingRooms != null)
                                        {
                                            relRoomCount = matchingRooms.Rows.Count;
                                        }
                                    }
                                    else
                                    {
                                        templateContent = templateContent.Replace(((Match)regexMatch).Value, "[ERROR: Column " + col + " does not exist]");
                                        break;
                                    }
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, relRoomCount.ToString());
                                break;
                            case "relatedspaces":
                                var relatedSpaceRe = new Regex("(.*?):(.*?)");
                                Match relatedSpaceMatch = relatedSpaceRe.Match(mark);

                                string relatedSpaceResult = "";
                                if (relatedSpaceMatch.Success && mark.Split(':').Count() == 2)
                                {
                                    string contents = mark.Split(':')[1];
                                    var relatedSpaceData = new List<string>();
                                    var relatedSpaceCount = _datasheet.GetRelatedSpaceCount();
                                    if (relatedSpaceCount > 0)
                                    {
                                        string headerMatchCleaned = TextManipulationHelper.RemoveSpecialCharacters(contents);

                                        foreach (DataRow row in _datasheet.GetRelatedSpaces())
                                        {
                                            {
                                                string result = contents;

                                                string[] headerValues = headerMatchCleaned.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                                for (int i = 0; i < headerValues.Length; i++)
                                                {
                                                    var headerValue = headerValues[i];
                                                    string headerName = headerValue.Trim();
                                                    if (row.Table.Columns.Contains(headerName))
                                                    {
                                                        result = result.Replace(headerValue, row[headerName].ToString());
                                                    }
                                                    else
                                                    {
                                                        _Log.Info("Specified column: " + headerName + " does not exist for related spaces");
                                                        result = result.Replace(headerValue, "ERROR");
                                                    }
                                                }
                                                relatedSpaceData.Add(result.Trim());
                                            }
                                        }
                                        relatedSpaceResult = string.Join(", ", relatedSpaceData.ToArray());
                                    }

                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, relatedSpaceResult);
                                break;
                            case "scaledroomimage":
                                double maxWidthInches = -1;
                                string rimSequence = "Room-";
                                string returnStr = "";
                                int scaleVal = 0;
                                int fieldLength = mark.Split(':').Length;
                                var scalesToMatch = new List<int>();
                                if (fieldLength >= 2)
                                {
                                    var scaleValues = mark.Split(':')[1].Split(',');
                                    for (int i = 0; i < scaleValues.Length; i++)
                                    {
                                        if (int.TryParse(scaleValues[i], out scaleVal))
                                            scalesToMatch.Add(scaleVal);
                                    }

                                    if (fieldLength >= 3 && !double.TryParse(mark.Split(':')[2], out maxWidthInches))
                                    {
                                        _Log.Info("Bad Max Width Value: " + mark.Split(':')[2]);
                                    }
                                    if (fieldLength >= 4)
                                    {
                                        rimSequence = mark.Split(':')[3];
                                    }

                                    var queryColumn = "ElementGuid";
                                    if (!_datasheet.GetRoomContainsColumn(queryColumn))
                                    {
                                        queryColumn = "Id";
                                    }

                                    var revImgAddress = _datasheet.GetRoomImageURL(rimSequence, null);
                                    var imageWidthInches = _datasheet.LookupRoomImageWidth(queryColumn, rimSequence);

                                    if (imageWidthInches > 0)
                                    {
                                        foreach (var curScale in scalesToMatch)
                                        {
                                            var actualInScale = (imageWidthInches * 12) / curScale;
                                            if (maxWidthInches > 0 && actualInScale > maxWidthInches)
                                            {
                                                returnStr = "<img src='" + revImgAddress + "' class='NotToScaleImage' style='width: " + maxWidthInches.ToString() + "in;' alt='Room Image Not To Scale'/>";
                                            }
                                            else
                                            {
                                                returnStr = "<img src='" + revImgAddress + "' class='ScaledImage' style='width: " + actualInScale.ToString("f3") + "in;' alt='Room Image Scaled to 1:" + curScale.ToString() + "'/>";
                                                break;
                                            }
                                        }
                                    }
                                    else if (imageWidthInches == -999)
                                    {
                                        returnStr = "<img src='" + revImgAddress + "' class='NotToScaleImage' alt='Room Image IS NOT FOUND'/>";
                                    }
                                    else
                                    {
                                        returnStr = "<img src='" + revImgAddress + "' class='NotToScaleImage' alt='Room Image IS MISSING SCALE INFO!'/>";
                                    }

                                }
                                else
                                {
                                    returnStr = "[ERROR IN CONFIGURATION]";
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, returnStr);
                                break;
                            case "roomimage":
                                string returnString = "";
                                var roomParams = mark.Split(':');
                                string sequence = "Room-";
                                int reqWidth = -1;
                                int reqHeight = -1;

                                if (roomParams.Length > 1)
                                {
                                    string dimenSel = roomParams[1];
                                    if (dimenSel.Contains(","))
                                    {
                                        string[] parsedSel = dimenSel.Split(',');
                                        if (!int.TryParse(parsedSel[0], out reqWidth))
                                        {
                                            _Log.Info("Bad Room Image Width: " + parsedSel[0]);
                                        }
                                        if (!int.TryParse(parsedSel[1], out reqHeight))
                                        {
                                            _Log.Info("Bad Room Image Height: " + parsedSel[1]);
                                        }
                                    }
                                    else
                                    {
                                        if (!int.TryParse(dimenSel, out reqWidth))
                                        {
                                            _Log.Info("Bad Room Image Width: " + roomParams[1]);
                                        }
                                    }
                                }

                                if (roomParams.Length > 2)
                                {
                                    sequence = roomParams[2];
                                }


                                var revImageAddress = _datasheet.GetRoomImageURL(sequence, null);
                                var sizeString = "";
                                if (reqHeight > 0 || reqWidth > 0)
                                {
                                    sizeString = "style='";
                                    if (reqWidth > 0)
                                    {
                                        sizeString += "max-width: " + reqWidth.ToString() + "px;";
                                    }
                                    if (reqHeight > 0)
                                    {
                                        sizeString += "max-height: " + reqHeight.ToString() + "px;";
                                    }
                                    sizeString += "'";
                                }
                                returnString = "<img src='" + revImageAddress + "' class='RoomImage' " + sizeString + " alt='Room Image'/>";

                                templateContent = templateContent.Replace(((Match)regexMatch).Value, returnString);
                                break;
                            case "spaceimage":
                                string returnSpaceString = "";
                                var roomSpaceParams = mark.Split(':');
                                string rsSequence = "Room-";
                                int rsWidth = -1;
                                int rsHeight = -1;

                                if (roomSpaceParams.Length > 1)
                                {
                                    string dimenSel = roomSpaceParams[1];
                                    if (dimenSel.Contains(","))
                                    {
                                        string[] parsedSel = dimenSel.Split(',');
                                        if (!int.TryParse(parsedSel[0], out rsWidth))
                                        {
                                            _Log.Info("Bad Space Image Width: " + parsedSel[0]);
                                        }
                                        if (!int.TryParse(parsedSel[1], out rsHeight))
                                        {
                                            _Log.Info("Bad Space Image Height: " + parsedSel[1]);
                                        }
                                    }
                                    else
                                    {
                                        if (!int.TryParse(dimenSel, out rsWidth))
                                        {
                                            _Log.Info("Bad Space Image Width: " + roomSpaceParams[1]);
                                        }
                                    }
                                }

                                if (roomSpaceParams.Length > 2)
                                {
                                    rsSequence = roomSpaceParams[2];
                                }
                                DataRowCollection rows = null;
                                if (roomSpaceParams.Length > 3)
                                {
                                    rows = _datasheet.GetRelatedSpacesByModel(roomSpaceParams[3]);
                                }
                                else
                                {
                                    rows = _datasheet.GetRelatedSpaces();
                                }

                                var recId = "No-Related-Space";
                                if (rows != null && rows.Count > 0)
                                {
                                    recId = rows[0]["ElementGuid"].ToString();
                                }
                                var spaceImgAddress = _datasheet.GetRoomImageURL(rsSequence, recId);
                                var sizeSpaceString = "";
                                if (rsHeight > 0 || rsWidth > 0)
                                {
                                    sizeSpaceString = "style='";
                                    if (rsWidth > 0)
                                    {
                                        sizeSpaceString += "max-width: " + rsWidth.ToString() + "px;";
                                    }
                                    if (rsHeight > 0)
                                    {
                                        sizeSpaceString += "max-height: " + rsHeight.ToString() + "px;";
                                    }
                                    sizeSpaceString += "'";
                                }
                                returnSpaceString = "<img src='" + spaceImgAddress + "' class='RoomImage' " + sizeSpaceString + " alt='Related Space Image'/>";

                                templateContent = templateContent.Replace(((Match)regexMatch).Value, returnSpaceString);
                                break;
                            case "svglevel":

                                string[] s = mark.Split(':');
                                string roomNumberOverride = mark.Split(':').Last();
                                bool showPaths = false;
                                if (s.Length > 2)
                                {
                                    roomNumberOverride = s[1];
                                    showPaths = (s[2].ToUpper() == "PATHS");
                                }

                                if (_datasheet.GetLevelGraphicExists())
                                {
                                    templateContent = templateContent.Replace(((Match)regexMatch).Value, "<div class=\"svglevel-container\">" + _datasheet.SelectRoomInGraphic(roomNumberOverride, true, showPaths, _datasheet.DatasheetFile) + "</div>");
                                }
                                else
                                {
                                    templateContent = templateContent.Replace(((Match)regexMatch).Value, "[No Level Graphics Available]");
                                }
                                break;
                            case "roomproximities":
                                string[] roomProximityFields = mark.Split(':');
                                string roomProximitiesField = null;
                                var sourceRoomId = (string)null;
                                if (roomProximityFields.Length == 3)
                                {
                                    roomProximitiesField = roomProximityFields[1];
                                    sourceRoomId = roomProximityFields[2];
                                }
                                if (roomProximityFields.Length == 2)
                                {
                                    sourceRoomId = roomProximityFields[1];
                                }

                                var proximityData = _datasheet.GetRoomProximities(sourceRoomId, roomProximitiesField);
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, DatasheetHelper.RenderDataTableToHTML(proximityData, "roomProxStyle"));
                                break;

                            case "dalrafenproject":

                                templateContent = DalrafenProjectTokenParser.GetParsedToken(_datasheet, (Match)regexMatch, templateContent, mark);
                                break;

                            case "additionaldata":
                                {
                                    string header = mark.Split(':').LastOrDefault();

                                    string additionalDataValue = string.Empty;

                                    if (_ItemMaskSearcher.Match(header).Success)
                                    {
                                        additionalDataValue = _datasheet.GeAdditionalDataItem(header.Replace(_ItemMaskSearcher.Match(header).Value, ""), _ItemMaskSearcher.Match(header).Value.Replace("(", "").Replace(")", ""));
                                    }
                                    else
                                    {
                                        additionalDataValue = _datasheet.GeAdditionalDataItem(header, string.Empty);
                                    }

                                    if (string.IsNullOrEmpty(additionalDataValue))
                                    {
                                        additionalDataValue = string.Empty;
                                    }

                                    templateContent = templateContent.Replace(((Match)regexMatch).Value, additionalDataValue);
                                }
                                break;

                            case "customstoredproctable":

                                string[] fieldCustomStoredProcTable = mark.Split(':');

                                if (fieldCustomStoredProcTable.Length < 2)
                                {
                                    break;
                                }

                                var customSpName = fieldCustomStoredProcTable[1];
                                var customSpArgs = (string[])null;
                                if (fieldCustomStoredProcTable.Length > 2)
                                {
                                    var customSpArgsString = (string)null;
                                    customSpArgsString = fieldCustomStoredProcTable[2];
                                    if (!string.IsNullOrEmpty(customSpArgsString))
                                    {
                                        _Log.Debug("additionalArguments: " + customSpArgsString);
                                        foreach (Match storedMatch in _StoredProcReplaceMarkers.Matches(customSpArgsString))
                                        {
                                            string argReplaceValue = storedMatch.Value.Replace("Room{", string.Empty).Replace("}", string.Empty);
                                            _Log.Debug("storedMatch.Value: " + storedMatch.Value);
                                            _Log.Debug("argReplaceValue: " + argReplaceValue);
                                            customSpArgsString = customSpArgsString.Replace(storedMatch.Value, _datasheet.GetRoomItem(argReplaceValue));
                                        }
                                    }
                                    customSpArgs = customSpArgsString.Split(',');
                                }

                                var spValueTables = string.Empty;
                                var spValueTable = _datasheet.GetCustomProcedure(customSpName, customSpArgs);
                                if (spValueTable != null)
                                {
                                    spValueTables = DatasheetHelper.RenderDataTableToHTML(spValueTable, "custom");
                                }
                                else
                                {
                                    spValueTables = "[DATA UNAVAILABLE]";
                                }

                                templateContent = templateContent.Replace(((Match)regexMatch).Value, spValueTables);
                                break;

                            case "customstoredprocdata":

                                string[] fieldCustomStoredProcData = mark.Split(':');

                                if (fieldCustomStoredProcData.Length < 3)
                                {
                                    break;
                                }

                                var customSpNameData = fieldCustomStoredProcData[1];
                                var tableColNameToGetAt = fieldCustomStoredProcData[2];
                                var additionalArguments = "";
                                if (fieldCustomStoredProcData.Length > 3)
                                {
                                    additionalArguments = fieldCustomStoredProcData[3];
                                }

                                string[] customSpArgsData = null;
                                if (!string.IsNullOrEmpty(additionalArguments))
                                {
                                    foreach (Match matched in _StoredProcReplaceMarkers.Matches(additionalArguments))
                                    {
                                        var argReplaceValue = matched.Value.Replace("Room{", string.Empty).Replace("}", string.Empty);
                                        var value = _datasheet.GetRoomItem(argReplaceValue);

                                        additionalArguments = additionalArguments.Replace(matched.Value, value);
                                    }
                                    customSpArgsData = additionalArguments.Split(',');
                                }

                                var sProcKey = customSpNameData + "-" + additionalArguments;

                                var spValueTimesTable = (DataTable)null;
                                if (storedProcCache.ContainsKey(sProcKey))
                                {
                                    spValueTimesTable = storedProcCache[sProcKey];
                                }
                                else
                                {
                                    spValueTimesTable = _datasheet.GetCustomProcedure(customSpNameData, customSpArgsData);
                                    storedProcCache.Add(sProcKey, spValueTimesTable);
                                }
                                var outStr = "";
                                if (spValueTimesTable == null)
                                {
                                    outStr = "[ERROR IN STORED PROC]";
                                }
                                else if (!spValueTimesTable.Columns.Contains(tableColNameToGetAt))
                                {
                                    // return just a string.
                                    outStr = "[ERROR: SP Does not contain field]";
                                }
                                else
                                {
                                    if (spValueTimesTable.Rows.Count == 0)
                                    {
                                        outStr = string.Empty;
                                    }
                                    else
                                    {
                                        var extractedValue = spValueTimesTable.Rows[0][tableColNameToGetAt];
                                        if (extractedValue != null)
                                        {
                                            outStr = HttpUtility.HtmlEncode(extractedValue.ToString());
                                        }
                                    }
                                }

                                templateContent = templateContent.Replace(((Match)regexMatch).Value, outStr);
                                break;
                            case "plugin":

                                string[] fieldsPlugin = mark.Split(':');

                                var pluginResult = "";
                                if (fieldsPlugin.Length < 2)
                                {
                                    pluginResult = "[Error:Need Plugin Name]";

                                }
                                else
                                {
                                    string pluginName = fieldsPlugin[1];
                                    string[] pluginArgs = null;
                                    if (fieldsPlugin.Length > 2)
                                    {
                                        pluginArgs = fieldsPlugin[2].Split(',');
                                    }
                                    pluginResult = _datasheet.ExecutePlugin(pluginName, pluginArgs);
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, pluginResult);
                                break;
                            case "program":

                                var fieldsProgram = mark.Split(':');

                                var finalString = string.Empty;
                                var fieldHeader = fieldsProgram[2];
                                var fieldType = fieldsProgram[1];
                                var fieldProperty = (string)null;
                                if (fieldsProgram.Length == 4)
                                {
                                    fieldProperty = fieldsProgram[3];
                                }

                                if (isEdit)
                                {
                                    var itemValue = _datasheet.GetProgramDataItem(fieldsProgram[1], fieldsProgram[2], fieldProperty);
                                    if (_mappedFields.Contains(mark))
                                    {
                                        finalString = itemValue;
                                    }
                                    else
                                    {
                                        _mappedFields.Add(mark);
                                        finalString = GetProgramInput(fieldHeader, fieldType, itemValue, programSelections, parameters);
                                    }
                                }

                                else if (fieldsProgram.Length == 3 || fieldsProgram.Length == 4)
                                {
                                    finalString = _datasheet.GetProgramDataItem(fieldsProgram[1], fieldsProgram[2], fieldProperty);
                                    if (finalString.Equals("true", StringComparison.CurrentCultureIgnoreCase) || finalString.Equals("false", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        finalString = finalString.Equals("true", StringComparison.InvariantCultureIgnoreCase) ? "Yes" : "No";
                                    }
                                }
                                else
                                {
                                    finalString = "ERROR. CHECK FORMAT.";
                                }


                                templateContent = templateContent.ReplaceFirst(((Match)regexMatch).Value, finalString);

                                break;
                            case "programffetable":

                                string[] programFFEParams = mark.Split(':');
                                string programFFEHeaders = null;
                                string programFFECategory = null;
                                var reportHeaders = (IList<ReportHeader>)null;
                                if (programFFEParams.Length == 2)
                                {
                                    programFFEHeaders = programFFEParams[1];
                                }

                                if (programFFEParams.Length == 3)
                                {
                                    programFFECategory = programFFEParams[1];
                                    programFFEHeaders = programFFEParams[2];
                                }

                                if (!string.IsNullOrEmpty(programFFEHeaders))
                                {
                                    reportHeaders = ReportHeader.Parse(programFFEHeaders);
                                }

                                var programFFEData = _datasheet.GetProgramFFETable(programFFECategory);

                                if (programFFEData.Rows.Count > 0)
                                {
                                    if (reportHeaders == null)
                                    {
                                        reportHeaders = ReportHeader.ReadFromTable(programFFEData);
                                    }
                                    var programFFEHtml = DatasheetHelper.RenderDataTableToHTML(programFFEData, reportHeaders, "ProgramFFETable", _datasheet.GetProjectId());
                                    templateContent = templateContent.Replace(((Match)regexMatch).Value, programFFEHtml);
                                    break;

                                }
                                else
                                {
                                    templateContent = templateContent.Replace(((Match)regexMatch).Value, "");
                                }
                                break;
                            case "count":

                                var countFields = mark.Split(':');
                                var projJoinConditions = countFields.Last();
                                var dataRowsCount = _datasheet.GetDataRowCount(projJoinConditions.Split(','));

                                if (dataRowsCount < 0)
                                {
                                    templateContent = templateContent.Replace(((Match)regexMatch).Value, "ERROR");
                                    break;
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, dataRowsCount.ToString());
                                break;
                            case "programffecount":

                                var fieldsProgramFFECount = mark.Split(':');
                                var joinConditions = fieldsProgramFFECount.Last();
                                var programFFECount = _datasheet.GetProgramFFECount(joinConditions.Split(','));

                                if (programFFECount < 0)
                                {
                                    templateContent = templateContent.Replace(((Match)regexMatch).Value, "ERROR");
                                    break;
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, programFFECount.ToString());
                                break;
                            case "svgroom":
                                string ids = mark.Split(':').Last();

                                string roomHtml = _datasheet.GetRoomGraphic(ids.Split(','));
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, "<div class=\"svgroom-container\">" + roomHtml + "</div>");
                                break;
                            case "projectid":
                                string projectId = _datasheet.GetProjectId();
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, !string.IsNullOrEmpty(projectId) ? projectId : "[ERROR]");
                                break;
                            case "model":

                                string fieldHeaderModel = mark.Split(':').Last();
                                string modelReplaceValue = "";

                                if (_ItemMaskSearcher.Match(fieldHeaderModel).Success)
                                {
                                    modelReplaceValue = _datasheet.GetRevitModelDataItem(fieldHeaderModel.Replace(_ItemMaskSearcher.Match(fieldHeaderModel).Value, ""), _ItemMaskSearcher.Match(fieldHeaderModel).Value.Replace("(", "").Replace(")", ""));
                                }
                                else
                                {
                                    modelReplaceValue = _datasheet.GetRevitModelDataItem(fieldHeaderModel, "");
                                }
                                templateContent = templateContent.Replace(((Match)regexMatch).Value, modelReplaceValue);
                                break;
                        }
                    }
                    else
                    {
                        templateContent = templateContent.Replace(((Match)regexMatch).Value, "[ERROR]");
                    }
                }
                catch (Exception ex)
                {
                    _Log.Error("RetrieveTemplateHtml(): Error matching replace markers", ex);
                }

            }
            #region Replace Key Markers
            _Log.Debug("Starting template keyword marker replacements");
            var reKeywords = new Regex("\\[(.*?)\\]");
            foreach (var regexKeywordMatch in reKeywords.Matches(templateContent))
            {

                try
                {

                    string mark = ((Match)regexKeywordMatch).Value.Replace("[", "").Replace("]", "");
                    _Log.Debug("Attempting heyword marker replace for " + mark);
                    switch (mark.Trim().ToLower())
                    {
                        case "timestamp":


                            templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, DateTime.Now.ToString("dd MMM yyyy hh:mm tt"));

                            break;
                        case "datestamp":
                            templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, DateTime.Now.ToString("dd MMM yyyy"));
                            break;

                        case "svglevel":
                            if (_datasheet.GetLevelGraphicExists())
                            {
                                templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, "<div class=\"svglevel-container\">" + _datasheet.SelectRoomInGraphic(true, _datasheet.DatasheetFile) + "</div>");
                            }
                            else
                            {
                                templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, "");
                            }
                            break;
                        case "svgroom":
                            string roomHtml = _datasheet.GetRoomGraphic(null);
                            if (!string.IsNullOrEmpty(roomHtml))
                            {
                                templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, "<div class=\"svgroom-container\">" + roomHtml + "</div>");
                            }
                            else
                            {
                                templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, "");
                            }
                            break;
                        case "projectid":
                            string projectId = _datasheet.GetProjectId();
                            if (!string.IsNullOrEmpty(projectId))
                            {
                                templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, projectId);
                            }
                            break;
                        case "roomimagepath":
                            var revImagePath = _datasheet.GetRoomImagePath();
                            var revImageAddress = "/CentralAdministrator/RevitFile/GetNotifyingImage/" + _datasheet.GetProjectId() + "/" + revImagePath;

                            templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, revImageAddress);
                            break;
                        case "modelimagepath":
                            var modelImgPath = _datasheet.GetModelImagePath();
                            var modelImageAddress = "/CentralAdministrator/RevitFile/GetNotifyingImage/" + _datasheet.GetProjectId() + "/" + modelImgPath;

                            templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, modelImageAddress);
                            break;
                        case "modelimagepathblankable":

                            var modelPath = _datasheet.GetModelImagePath();
                            var modelImageBlankAddress = "/CentralAdministrator/RevitFile/GetBlankableImage/" + _datasheet.GetProjectId() + "/" + modelPath;

                            templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, modelImageBlankAddress);
                            break;
                        case "projectartifactpath":
                            var artifactPath = _datasheet.GetProjectArtifactPath("");
                            var artifactImageAddress = "/CentralAdministrator/RevitFile/GetNotifyingImage/" + _datasheet.GetProjectId() + "/" + artifactPath;

                            templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, artifactImageAddress);
                            break;
                        case "projectartifactpathblankable":
                            var blankableArtifactPath = _datasheet.GetProjectArtifactPath("");
                            var artifactImageBlankAddress = "/CentralAdministrator/RevitFile/GetBlankableImage/" + _datasheet.GetProjectId() + "/" + blankableArtifactPath;

                            templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, artifactImageBlankAddress);
                            break;
                        case "roomimageurl":
                            var revRoomImageAddress = _datasheet.GetRoomImageURL("Room-", null);

                            templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, revRoomImageAddress);
                            break;
                        case "autodeskviewerurl":
                            var autodeskViewURL = _datasheet.GetRoomViewerURL();

                            templateContent = templateContent.Replace(((Match)regexKeywordMatch).Value, autodeskViewURL);
                            break;
                    }

                }
                catch (Exception ex)
                {
                    _Log.Error("RetrieveTemplateHtml(): Error matching keyword variable replace markers", ex);
                }
            }
            #endregion



            #region EvaluateExpressions
            var reExpressions = new Regex("Evaluate\\{(.+?)\\}", RegexOptions.IgnoreCase);
            foreach (Match regexExpressionMatch in reExpressions.Matches(templateContent))
            {
                var expressionVal = regexExpressionMatch.Groups[0].Value;
                var expressionSub = regexExpressionMatch.Groups[1].Value;
                _Log.Debug("Found Expression: " + expressionSub + ". Evaluating.");
                var result = "";
                try
                {
                    var evalResult = ExpressionHelper.Evaluate(expressionSub);
                    if (evalResult != null)
                    {
                        result = evalResult.ToString();
                    }
                }
                catch (Exception ex)
                {
                    _Log.Error("Error evaluating expression: " + expressionVal, ex);
                    result = "[ERROR EVALUATING]";
                }
                templateContent = templateContent.Replace(expressionVal, result);
            }
            #endregion


            return templateContent;
        }

        public static string BuildFormFields(string itemReplaceValue, FormField formField, string dataType)
        {
            if (dataType.Equals("string") || dataType.Equals("text") || dataType.Equals("url") || dataType.Equals("urlimage"))
            {
                itemReplaceValue = "<input type=\"text\" id=\"" + formField.Id + "\" name=\"" + formField.Id + "\" value=\"" + HttpUtility.HtmlEncode(formField.Value) + "\" class=\"standard-textbox\" />";
            }
            else if (dataType.Equals("yesno"))
            {
                string value = formField.Value.Trim().ToLower();
                string checkedOption = value.Equals("true") || value.Equals("1") ? "checked=\"checked\"" : "";

                itemReplaceValue = "<input type=\"checkbox\" id=\"" + formField.Id + "\" name=\"" + formField.Id + "\" value=\"True\" " + checkedOption + " />";
            }
            else if (dataType.Equals("decimal"))
            {
                itemReplaceValue = "<input type=\"text\" id=\"" + formField.Id + "\" name=\"" + formField.Id + "\" value=\"" + HttpUtility.HtmlEncode(formField.DerivedValue) + "\" class=\"standard-textbox\" />";
            }
            else if (dataType.Equals("length"))
            {
                itemReplaceValue = "<input type=\"text\" id=\"" + formField.Id + "\" name=\"" + formField.Id + "\" value=\"" + HttpUtility.HtmlEncode(formField.DerivedValue) + "\" class=\"standard-textbox\" />";
            }
            else if (dataType.Equals("keyschedule") || dataType.Equals("combo"))
            {
                var fieldOptions = new StringBuilder();
                foreach (var opt in formField.GetComboOptions())
                {
                    var optValue = opt.Trim().ToLower();
                    var valueSelection = formField.Value.Trim().ToLower();
                    var isNull = string.IsNullOrEmpty(formField.Value);
                    string selected = ((isNull && optValue.Equals("none")) || (!isNull && valueSelection.Equals(optValue))) ? "selected=\"selected\"" : "";
                    fieldOptions.AppendLine("<option value=\"" + HttpUtility.HtmlEncode(opt) + "\" " + selected + ">" + HttpUtility.HtmlEncode(opt) + "</option>");
                }
                itemReplaceValue = string.Format("<select id=\"{0}\" name=\"{1}\" class=\"regularSelect\">{2}</select>", formField.Id, formField.Id, fieldOptions);
            }
            else if (dataType.Equals("multitext"))
            {
                itemReplaceValue = "<textarea id=\"" + formField.Id + "\" name=\"" + formField.Id + "\" class=\"web-edit-textarea\">" + HttpUtility.HtmlEncode(formField.DerivedValue) + "</textarea>";
            }
            else if (dataType.Equals("smalllength"))
            {
                itemReplaceValue = "<input type=\"text\" id=\"" + formField.Id + "\" name=\"" + formField.Id + "\" value=\"" + HttpUtility.HtmlEncode(formField.DerivedValue) + "\" class=\"smallTextbox\" />";
            }
            else if (dataType.Equals("generalnotes"))
            {
                var notestb = new StringBuilder();
                notestb.AppendLine("<div id=\"" + formField.Id + "_SelectContainer\"></div>");
                notestb.AppendLine("<textarea id=\"" + formField.Id + "\" name=\"" + formField.Id + "\" class=\"web-edit-textarea\">" + HttpUtility.HtmlEncode(formField.DerivedValue) + "</textarea><br />");
                notestb.AppendLine("<input type=\"button\" id=\"" + formField.Id + "_select\" value=\"Add Note\" class=\"button\" onclick=\"loadNoteSelector('" + formField.Id + "," + formField.DatabaseField + "')\" />");

                itemReplaceValue = notestb.ToString();
            }
            else if (dataType.Equals("imagechooser"))
            {
                var imgTb = new StringBuilder();
                imgTb.AppendLine("<div id=\"" + formField.Id + "_SelectContainer\"></div>");
                imgTb.AppendLine("<table cellspacing=\"0\" cellpadding=\"0\"><tr>");
                imgTb.AppendLine("<td valign=\"top\"><input type=\"hidden\" id=\"" + formField.Id + "\" name=\"" + formField.Id + "\" value=\"" + HttpUtility.HtmlEncode(formField.Value) + "\" />");
                string display = !string.IsNullOrEmpty(formField.Value) ? "" : "style=\"display:none\"";

                imgTb.AppendLine("<img id=\"" + formField.Id + "_preview\" src=\"" + HttpUtility.HtmlEncode(formField.Value) + "\" border=\"0\" " + display + " class=\"PreviewImage\" /></td>");
                imgTb.AppendLine("<td valign=\"top\" style=\"padding-top:10px;\"><div id=\"" + formField.Id + "_title\" " + display + ">" + HttpUtility.HtmlEncode(formField.Value.Trim().Split('/').Last()) + "</div>");
                imgTb.AppendLine("<input type=\"button\" id=\"" + formField.Id + "_select\" value=\"Select Image\" class=\"button\" onclick=\"loadImageSelector('" + formField.Id + "')\" /></td>");
                imgTb.AppendLine("</tr></table>");
                itemReplaceValue = imgTb.ToString();
            }

            return itemReplaceValue;
        }

        /// <param name="fieldName">the name of the target room property</param>
        private string GetProgramInput(string fieldName, string type, string oldValue, ProgramSelections availableSelections, List<ProgramParameter> parameters = null)
        {
            var roomReqInputMapper = new Dictionary<string, string>()
            {
                { "NoRooms", "input" },
                { "Area", "input" },
                { "Level", "combo" },
                { "FunctionalArea", "combo" },
                { "Scenario", "combo" },
                { "RoomType", "combo" },
                { "Department", "combo" }
            };

            var roomTypeInputMapper = new Dictionary<string, string>()
            {
                { "Name", "input" },
                { "Area", "input" },
                { "GrossFactor", "input" },
                { "Occupancy", "input" },
                { "Code", "input" }
            };

            switch (type)
            {
                case "RoomReq":
                    if (roomReqInputMapper.ContainsKey(fieldName))
                    {
                        if (roomReqInputMapper[fieldName].Equals("input"))
                        {
                            return "<input type=\"text\" id=\"Program_RoomReq_" + fieldName + "\" name=\"Program_RoomReq_" + fieldName + "\" value=\"" + HttpUtility.HtmlEncode(oldValue) + "\" class=\"standard-textbox\" />";
                        }
                        else if (roomReqInputMapper[fieldName].Equals("combo"))
                        {
                            var fieldOptions = new StringBuilder();
                            var availableOptions = new List<RoomRequirementRelatedEntity>();

                            switch (fieldName)
                            {
                                case ("RoomType"):
                                    availableOptions = availableSelections.RoomType; break;
                                case ("Level"):
                                    availableOptions = availableSelections.Level; break;
                                case ("FunctionalArea"):
                                    availableOptions = availableSelections.FunctionalArea; break;
                                case ("Scenario"):
                                    availableOptions = availableSelections.Scenario; break;
                                case ("Department"):
                                    availableOptions = availableSelections.Department; break;
                            }

                            availableOptions = availableOptions.OrderBy(x => x.Value).ToList();

                            if (!fieldName.Equals("RoomType"))
                            {
                                availableOptions = availableOptions.Prepend(new RoomRequirementRelatedEntity { Id = -1, Value = "None" }).ToList();
                            }

                            foreach (var opt in availableOptions)
                            {
                                var isNull = string.IsNullOrEmpty(oldValue);
                                string selected = ((isNull && opt.Value.Equals("None")) || (!isNull && opt.Value.Equals(oldValue))) ? "selected=\"selected\"" : "";
                                fieldOptions.AppendLine($"<option value=\"{opt.Id}\" {selected}>{HttpUtility.HtmlEncode(opt.Value)}</option>");
                            }
                            return $"<select id=\"Program_RoomReq_{fieldName}\" name=\"Program_RoomReq_{fieldName}\" class=\"regularSelect\">{fieldOptions}</select>";
                        }
                    }
                    else
                    {
                        var paramCategory = "RoomRequirements";
                        return FormatCustomParameter(parameters, fieldName, oldValue, paramCategory);
                    }
                    break;
                case "RoomType":
                    if (roomTypeInputMapper.ContainsKey(fieldName))
                    {
                        if (roomTypeInputMapper[fieldName].Equals("input"))
                        {
                            return "<input type=\"text\" id=\"Program_RoomType_" + fieldName + "\" name=\"Program_RoomType_" + fieldName + "\" value=\"" + HttpUtility.HtmlEncode(oldValue) + "\" class=\"standard-textbox\" />";
                        }
                    }
                    else
                    {
                        var paramCategory = "RoomTypes";
                        return FormatCustomParameter(parameters, fieldName, oldValue, paramCategory);
                    }
                    break;
            }

            return oldValue;
        }

        private string FormatCustomParameter(List<ProgramParameter> parameters, string fieldName, string oldValue, string paramCategory)
        {
            var formattedStr = oldValue;
            if (parameters == null)
            {
                return oldValue;
            }

            var param = parameters.FirstOrDefault(x => x.Name.Equals(fieldName) && x.ParameterCategory.Equals(paramCategory));

            var paramEditCategory = new Dictionary<string, string>()
            {
                { "RoomRequirements", "RoomReq" },
                { "RoomTypes", "RoomType" }
            };

            if (param != null)
            {
                if (!parameters.Any(x => x.Name.Equals(fieldName) && x.ParameterCategory.Equals(paramCategory)))
                {
                    return oldValue;
                }

                string dataType = param.DataType.Trim();
                switch (dataType)
                {
                    case "Boolean":
                        var checkedOption = string.IsNullOrEmpty(oldValue) ? "false" : oldValue.Trim().ToLower();
                        string trueOrFalse = checkedOption.Equals("true") || checkedOption.Equals("1") ? "checked=\"checked\"" : "";
                        formattedStr = string.Format("<input type=\"checkbox\" id=\"Program_{0}_{1}_Custom_{2}\" name=\"Program_{3}_{4}_Custom_{5}\" value=\"True\" {6} />", paramEditCategory[paramCategory], fieldName, param.Id, paramEditCategory[paramCategory], fieldName, param.Id, trueOrFalse);
                        break;
                    case "Date":
                        string dateValue = string.IsNullOrEmpty(oldValue) ? DateTime.Now.ToString("yyyy-MM-dd") : Convert.ToDateTime(oldValue).ToString("yyyy-MM-dd");
                        formattedStr = string.Format("<input type=\"date\" id=\"Program_{0}_{1}_Custom_{2}\" name=\"Program_{3}_{4}_Custom_{5}\" value=\"{6}\" class=\"standard-textbox\" />", paramEditCategory[paramCategory], fieldName, param.Id, paramEditCategory[paramCategory], fieldName, param.Id, dateValue);
                        break;
                    case "Number":
                        formattedStr = string.Format("<input type=\"number\" id=\"Program_{0}_{1}_Custom_{2}\" name=\"Program_{3}_{4}_Custom_{5}\" value=\"{6}\" class=\"standard-textbox\" />", paramEditCategory[paramCategory], fieldName, param.Id, paramEditCategory[paramCategory], fieldName, param.Id, HttpUtility.HtmlEncode(oldValue));
                        break;
                    case "Text":
                        formattedStr = string.Format("<input type=\"text\" id=\"Program_{0}_{1}_Custom_{2}\" name=\"Program_{3}_{4}_Custom_{5}\" value=\"{6}\" class=\"standard-textbox\" />", paramEditCategory[paramCategory], fieldName, param.Id, paramEditCategory[paramCategory], fieldName, param.Id, HttpUtility.HtmlEncode(oldValue));
                        break;
                    case "Choice":
                        if (string.IsNullOrEmpty(param.Range))
                        {
                            formattedStr = string.Format("<select id=\"Program_{0}_{1}_Custom_{2}\" name=\"Program_{3}_{4}_Custom_{5}\" class=\"regularSelect\"><option value=\"{6}\" selected =\"selected\">{7}</option></select>", paramEditCategory[paramCategory], fieldName, param.Id, paramEditCategory[paramCategory], fieldName, param.Id, HttpUtility.HtmlEncode(oldValue), HttpUtility.HtmlEncode(oldValue));
                            break;
                        }
                        var fieldOptions = new StringBuilder();
                        foreach (var opt in param.Range.Split(',').ToList())
                        {
                            var optValue = opt.Trim();
                            var isNull = string.IsNullOrEmpty(oldValue);
                            string selected = ((isNull && optValue.Equals("None")) || (!isNull && optValue.Equals(oldValue))) ? "selected=\"selected\"" : "";
                            fieldOptions.AppendLine("<option value=\"" + HttpUtility.HtmlEncode(optValue) + "\" " + selected + ">" + HttpUtility.HtmlEncode(optValue) + "</option>");
                        }
                        formattedStr = string.Format("<select id=\"Program_{0}_{1}_Custom_{2}\" name=\"Program_{3}_{4}_Custom_{5}\" class=\"regularSelect\">{6}</select>", paramEditCategory[paramCategory], fieldName, param.Id, paramEditCategory[paramCategory], fieldName, param.Id, fieldOptions);
                        break;
                }
            }

            return formattedStr;
        }
    }
}
