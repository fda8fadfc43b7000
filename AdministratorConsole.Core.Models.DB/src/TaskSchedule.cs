using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB
{
    public class TaskSchedule_Validation
    {
        [Required(ErrorMessage = " * Required")]
        public string Name { get; set; }

        [Required(ErrorMessage = " * Required")]
        public string Target { get; set; }
    }


    public class TaskScheduleInputParameter
    {
        public TaskScheduleInputParameter()
        {
            Required = false;
            Options = new List<string>();
            AutocompleteOptions = new List<string>();
        }

        public string Type { get; set; }
        public string Name { get; set; }
        public string CleanedName
        {
            get
            {
                return CleanStringForID(Name);
            }
        }
        public string DisplayName { get; set; }
        public string Dialog { get; set; }
        public string HintTip { get; set; }
        public string ParameterDefault { get; set; }
        public string Autocomplete { get; set; }
        public IList<string> AutocompleteOptions { get; set; }
        public List<string> Options { get; set; }
        public bool ReadOnly { get; set; }
        public bool Required { get; set; }

        public string IsViewExpressionAvailable { get; set; }
        public string IsFilename { get; set; }
        public string FilenameWholeModel { get; set; }

        public string ProjectType { get; set; }
        public string Scope { get; set; }

        public string Parent { get; set; }
        public string ChildAction { get; set; }
        public string ParentCondition { get; set; }
        public string ParentValue { get; set; }

        public string Prefix { get; set; }

        public string GeneratProjectTypeIfCondition(IList<string> projectTypes, string projectType = null)
        {
            string js = string.Empty;

            if (!string.IsNullOrEmpty(ProjectType))
            {
                string[] arrProjectTypes = ProjectType.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < arrProjectTypes.Length; i++)
                {
                    arrProjectTypes[i] = "'" + arrProjectTypes[i].Trim().ToLower() + "'";
                }

                if (!string.IsNullOrEmpty(projectType))
                {
                    js += @"if ([" + string.Join(",", arrProjectTypes) + "].indexOf(projectType.toLowerCase()) == -1) { $('#" + CleanStringForID(Name) + "-container').hide(); }";
                }
                else
                {
                    js += @"$('#ProjectId').change(function() { ";
                    js += @"if ([" + string.Join(",", arrProjectTypes) + "].indexOf(allProjectTypes[$(this).val()].toLowerCase()) == -1) { $('#" + CleanStringForID(Name) + "-container').hide(); } else { $('#" + CleanStringForID(Name) + "-container').show(); }";
                    js += " });";
                }
            }

            return js;
        }

        public string GeneratScopeIfCondition()
        {
            string js = string.Empty;

            if (!string.IsNullOrEmpty(Scope))
            {
                string[] arrScopes = Scope.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < arrScopes.Length; i++)
                {
                    arrScopes[i] = "'" + arrScopes[i].Trim().ToLower() + "'";
                }

                js += @"$('#Scope').change(function() { ";
                js += @"if ([" + string.Join(",", arrScopes) + "].indexOf($(this).val().toLowerCase()) == -1) { $('#" + CleanStringForID(Name) + "-container').hide(); } else { $('#" + CleanStringForID(Name) + "-container').show(); }";
                js += " });";
            }

            return js;
        }

        public string GenerateParentJavascriptIfCondition(TaskScheduleInputParameter parentParameter, bool isTemplate = false)
        {
            string js = string.Empty;

            if (parentParameter != null)
            {
                string parentValueIdField = CleanStringForID(parentParameter.Name);
                if (!isTemplate)
                {
                    if (!string.IsNullOrEmpty(parentParameter.Autocomplete))
                    {
                        parentValueIdField += "_value";
                    }
                }

                if (ParentCondition.ToUpper() == "EQ")
                {
                    js += @"if ($('#" + parentValueIdField + "').val() === '" + ParentValue + "') {";
                    if (ChildAction.ToUpper() == "VISIBLE")
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').show();";
                    }
                    else
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').hide();";
                    }
                    js += " } else { ";
                    if (ChildAction.ToUpper() == "VISIBLE")
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').hide();";
                    }
                    else
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').show(); ";
                    }
                    js += " } ";
                }
                else if (ParentCondition.ToUpper() == "NEQ")
                {
                    js += @"if ($('#" + parentValueIdField + "').val() !== '" + ParentValue + "') {";
                    if (ChildAction.ToUpper() == "VISIBLE")
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').show();";
                    }
                    else
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').hide();";
                    }
                    js += " } else { ";
                    if (ChildAction.ToUpper() == "VISIBLE")
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').hide();";
                    }
                    else
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').show(); ";
                    }
                    js += " } ";
                }
                else if (ParentCondition.ToUpper() == "STARTSWITH")
                {
                    js += @"if ($('#" + parentValueIdField + "').val().substring(0, " + ParentValue.Length.ToString() + ").toLowerCase() == ('" + ParentValue + "').toLowerCase()) {";
                    if (ChildAction.ToUpper() == "VISIBLE")
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').show();";
                    }
                    else
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').hide();";
                    }
                    js += " } else { ";
                    if (ChildAction.ToUpper() == "VISIBLE")
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').hide();";
                    }
                    else
                    {
                        js += @"$('#" + CleanStringForID(Name) + "-container').show(); ";
                    }
                    js += " } ";
                }
            }
            return js;
        }

        public string GenerateFilenameWholeModelJavascriptIfCondition()
        {
            if (FilenameWholeModel.ToLower() == "yes")
            {
                return @"(function() { return true; })";
            }
            else if (FilenameWholeModel.ToLower() == "no")
            {
                return @"(function() { return false; })";
            }
            else
            {
                string[] orConditions = FilenameWholeModel.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                List<string> conditions = new List<string>();

                foreach (string orCondition in orConditions)
                {
                    string[] equalityParts = orCondition.Split(new string[] { "==" }, StringSplitOptions.RemoveEmptyEntries);
                    if (equalityParts.Length == 2)
                    {
                        string idField = CleanStringForID(equalityParts[0].Trim());
                        if (!string.IsNullOrEmpty(Prefix))
                        {
                            idField = Prefix + idField;
                        }

                        conditions.Add(@"($('#" +
                            idField +
                            @"').val() == '" +
                            equalityParts[1].Trim(new char[] { ' ', '\\', '/' }) +
                            @"')");
                    }
                }

                if (conditions.Count > 0)
                {
                    return @"(function() { return (" +
                        string.Join(" || ", conditions) +
                        @"); })";
                }
                else
                {
                    return @"(function() { return false; })";
                }
            }
        }

        public string GenerateVisibilityIfCondition(IList<string> projectTypes, string projectType = null)
        {
            List<string> conditions = new List<string>();
            string condition = "";

            if (!string.IsNullOrEmpty(Scope))
            {
                string[] arrScopes = Scope.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < arrScopes.Length; i++)
                {
                    arrScopes[i] = "'" + arrScopes[i].Trim().ToLower() + "'";
                }

                conditions.Add(@"[" + string.Join(",", arrScopes) + "].indexOf($('#Scope').val().toLowerCase()) == -1");
            }

            if (!string.IsNullOrEmpty(ProjectType))
            {
                string[] arrProjectTypes = ProjectType.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < arrProjectTypes.Length; i++)
                {
                    arrProjectTypes[i] = "'" + arrProjectTypes[i].Trim().ToLower() + "'";
                }

                if (!string.IsNullOrEmpty(projectType))
                {
                    conditions.Add(@"[" + string.Join(",", arrProjectTypes) + "].indexOf(projectType.toLowerCase()) == -1");
                }
                else
                {
                    conditions.Add(@"[" + string.Join(",", arrProjectTypes) + "].indexOf(allProjectTypes[$('#ProjectId').val()].toLowerCase()) == -1");
                }
            }

            if (conditions.Count == 0)
            {
                return string.Empty;
            }

            condition = string.Join(" || ", conditions);

            string functionName = "toggle" + CleanStringForID(Name) + "Visibility";
            string js = @"function " + functionName + @"(){ " +
                @" if (" + condition + @") { $('#" + CleanStringForID(Name) + @"-container').hide(); } else { $('#" + CleanStringForID(Name) + @"-container').show(); } } ";

            if (!string.IsNullOrEmpty(Scope))
            {
                js += @"$('#Scope').change(" + functionName + @");";
            }

            if (!string.IsNullOrEmpty(ProjectType))
            {
                js += @"$('#ProjectId').change(" + functionName + @");";
            }

            return js;
        }

        public TaskScheduleInputParameter Clone()
        {
            return new TaskScheduleInputParameter
            {
                Type = Type,
                Name = Name,
                DisplayName = DisplayName,
                Dialog = Dialog,
                HintTip = HintTip,
                ParameterDefault = ParameterDefault,
                Autocomplete = Autocomplete,
                AutocompleteOptions = AutocompleteOptions,
                Options = Options,
                ReadOnly = ReadOnly,
                Required = Required,
                IsViewExpressionAvailable = IsViewExpressionAvailable,
                IsFilename = IsFilename,
                FilenameWholeModel = FilenameWholeModel,
                ProjectType = ProjectType,
                Scope = Scope,
                Parent = Parent,
                ChildAction = ChildAction,
                ParentCondition = ParentCondition,
                ParentValue = ParentValue
            };
        }

        public static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            int Place = Source.LastIndexOf(Find);
            if (Place == -1)
            {
                return Source;
            }

            return Source.Remove(Place, Find.Length).Insert(Place, Replace);
        }

        private static string CleanStringForID(string idField)
        {
            return idField
                .Replace(" ", "_")
                .Replace(".", string.Empty)
                .Replace("(", string.Empty)
                .Replace(")", string.Empty)
                .Replace("\\", string.Empty)
                .Replace("/", string.Empty)
                .Replace(":", string.Empty)
                .Replace("?", string.Empty);
        }
    }
}
