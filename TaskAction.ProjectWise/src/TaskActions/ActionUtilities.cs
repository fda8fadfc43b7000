/*
 * Reads action settings from a TaskActionConfig's parameter table and expands bracketed
 * placeholders in strings. The string getters pass any value containing "[DalrafenProject" through
 * ReplaceKeywordFromProjectParams, which fills those tokens from the config's project parameters.
 * The int, bool and Task getters return raw values. Each Replace helper handles one token form
 * (literal keyword, project parameter, custom date, project-number substring or task parameter)
 * and returns its input unchanged when it is null or holds no such token, so callers can chain the
 * helpers. The date and substring helpers catch and log their failures and leave the failing token
 * in place.
 */
using System;
using System.Text.RegularExpressions;
using TaskActionAPI;

namespace TaskActions
{
    internal static class ActionUtilities
    {
        /// <summary>
        /// Throws when the parameter table is null or lacks the key. A value containing
        /// "[DalrafenProject" (any case) has its project placeholders filled before it is returned.
        /// </summary>
        internal static string GetParam(TaskActionConfig config, string key)
        {
            if (config.Parameters == null)
            {
                throw new ArgumentNullException("There is no configuration for this action?");
            }

            if (!config.Parameters.ContainsKey(key))
            {
                throw new ArgumentException("The configuration is missing keyword: " + key);
            }

            string param = config.Parameters[key];

            // The check is case-insensitive, and null or empty values skip substitution, so only
            // values that mention the project token go through the regex pass.
            if (!string.IsNullOrEmpty(param) && param.ToUpper().Contains("[DALRAFENPROJECT"))
            {
                param = ReplaceKeywordFromProjectParams(config, param);
            }

            return param;
        }

        /// <summary>
        /// Falls back to defaultValue only when the table or key is absent. A present key, even
        /// with an empty value, goes through the throwing overload, which cannot throw here because
        /// both of its checks have already passed, and its project placeholders are still filled.
        /// </summary>
        internal static string GetParam(TaskActionConfig config, string key, string defaultValue)
        {
            if (config.Parameters == null)
            {
                return defaultValue;
            }

            if (!config.Parameters.ContainsKey(key))
            {
                return defaultValue;
            }

            return GetParam(config, key);
        }

        internal static int GetParamInt(TaskActionConfig config, string key)
        {
            if (config.Parameters == null)
            {
                throw new ArgumentNullException("There is no configuration for this action?");
            }

            if (!config.Parameters.ContainsKey(key))
            {
                throw new ArgumentException("The configuration is missing keyword: " + key);
            }

            int result = -1;

            // Unlike GetParam, no placeholder substitution is done. Empty text, decimals such as
            // "1.5" and numbers beyond the int range all fail TryParse and raise FormatException.
            if (!int.TryParse(config.Parameters[key], out result))
            {
                throw new FormatException("The field " + key + " must be an integer value!");
            }

            return result;
        }

        internal static bool GetParamBool(TaskActionConfig config, string key, bool defaultValue = false)
        {
            if (config.Parameters == null)
            {
                return defaultValue;
            }

            if (!config.Parameters.ContainsKey(key))
            {
                return defaultValue;
            }

            var param = config.Parameters[key];

            // Matching is case-insensitive, so "yes", "True" and "1" give true. Any other present
            // value, such as "no" or "2", gives false rather than defaultValue, which is used only
            // when the table or key is missing.
            if (param.ToUpper() == "YES" || param.ToUpper() == "TRUE" || param.ToUpper() == "1")
            {
                return true;
            }

            return false;
        }

        internal static string ReplaceKeyword(string input, string keyword, string value)
        {
            if (input == null)
            {
                return input;
            }

            if (keyword == null)
            {
                return input;
            }

            if (value == null)
            {
                value = "";
            }

            // Regex.Escape makes characters such as "." or "[" in keyword match literally, and
            // IgnoreCase lets "[client]" replace "[CLIENT]". Every occurrence is replaced, and a
            // null value removes them.
            return Regex.Replace(input, Regex.Escape(keyword), value, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// This will replace keywords in the input string that are enclosed in square brackets and contain "DalrafenProject".
        /// E.g. "[DalrafenProject:ClientCode]"
        /// </summary>
        /// <param name="config">the Config object from the parent action</param>
        /// <param name="input">the input string to be parsed</param>
        /// <returns>a string with all replaced keywords</returns>
        internal static string ReplaceKeywordFromProjectParams(TaskActionConfig config, string input)
        {
            if (input == null)
            {
                return input;
            }

            // Without project parameters, placeholders are returned exactly as written.
            if (config.ProjectParameters == null || config.ProjectParameters.Count == 0)
            {
                return input;
            }

            string returnStr = input;

            Regex r = new Regex(@"\[DalrafenProject:([^\]]+)\]", RegexOptions.IgnoreCase);

            // Matches are taken from the original input while replacements accumulate in
            // returnStr, so a substituted value that itself looks like a placeholder is not
            // expanded again. For "[DalrafenProject:ClientCode]-X" with ClientCode = "ABC", group
            // 1 is "ClientCode" and the result is "ABC-X".
            foreach (Match m in r.Matches(input))
            {
                if (m.Success)
                {
                    string key = m.Groups[1].Value;        // e.g., ClientCode

                    // Perform replacements
                    foreach (var fi in config.ProjectParameters)
                    {
                        // Keys compare case-insensitively through ToUpper. A placeholder with no
                        // matching key stays in the output, and string.Replace swaps every copy of
                        // the same placeholder at once.
                        if (fi.Key.ToUpper() == key.ToUpper())
                        {
                            returnStr = returnStr.Replace(m.Groups[0].Value, fi.Value);
                        }
                    }
                }
            }

            return returnStr;
        }

        // Often it is useful to include a datestamp in the OutputParams
        internal static string ReplaceCustomDate(string input, Action<string> log = null)
        {
            if (input == null)
            {
                return input;
            }

            string returnStr = input;

            if (input.ToUpper().Contains("[CUSTOMDATE"))
            {
                if (log != null)
                {
                    log("Parsing Custom Date Format...");
                }

                // Group 1 holds the .NET date format text between the parentheses. Only the first
                // match in the input is processed.
                Regex r = new Regex(@"\[CustomDate\((.+)\)\]", RegexOptions.IgnoreCase);
                Match m = r.Match(input);
                if (m.Success)
                {
                    string dayValue = "";
                    try
                    {
                        // The format is applied to the local clock, so "[CustomDate(yyyyMMdd)]"
                        // becomes the current date as eight digits. An invalid format throws
                        // before the Replace runs, so the token stays in the output and the error
                        // is only logged.
                        dayValue = DateTime.Now.ToString(m.Groups[1].Value);
                        returnStr = returnStr.Replace(m.Groups[0].Value, dayValue);
                    }
                    catch (Exception e)
                    {
                        if (log != null)
                        {
                            log("Error parsing custom date: " + e);
                        }
                        dayValue = "DATE_ERROR";
                    }
                }
            }

            return returnStr;
        }

        // Grabs the substring from Dalrafen Numbering 
        internal static string ReplaceProjectSubstring(string input, string project, Action<string> log = null)
        {
            if (input == null)
            {
                return input;
            }

            string returnStr = input;

            if (input.ToUpper().Contains("[PROJECT:"))
            {
                if (log != null)
                {
                    log("Parsing Project Substring...");
                }

                Regex r = new Regex(@"\[Project:\(([^\]]+)\)\]", RegexOptions.IgnoreCase);
                var matches = r.Matches(input);
                if (matches != null && matches.Count > 0)
                {
                    foreach (Match m in matches)
                    {
                        // [Project:()] -- Get entire Dalrafen project number
                        // [Project:(1)] -- Get from Left to Right            
                        // [Project:(-1)] -- Get from Right to Left
                        string valueStr = "";
                        try
                        {
                            var intValue = -99;
                            // Group 1 is the text inside the parentheses. For project "AB1234",
                            // "(2)" takes the first two characters, "AB", and "(-3)" takes the
                            // last three, "234". Zero or non-numeric text leaves valueStr empty,
                            // so the token is removed.
                            if (int.TryParse(m.Groups[1].Value, out intValue))
                            {
                                if (intValue > 0)
                                {
                                    // A count longer than the project, or a null project, throws
                                    // inside the try. The catch logs it and the Replace is
                                    // skipped, so that token remains in the output.
                                    valueStr = project.Substring(0, intValue);
                                }
                                if (intValue < 0)
                                {
                                    valueStr = project.Substring(project.Length + intValue);
                                }
                            }

                            returnStr = returnStr.Replace(m.Groups[0].Value, valueStr);
                        }
                        catch (Exception e)
                        {
                            if (log != null)
                            {
                                log(string.Format("Error parsing Project Substring({0}): {1}", m.Groups[0].Value, e));
                            }
                            valueStr = "PROJ_SUBSTRING_ERROR";
                        }
                    }
                }
            }

            return returnStr;
        }

        public static string ReplaceTaskParam(string input, Task t)
        {
            // Grabs a task parameter from DalrafenPPM
            // E.g. [TASKPARAM:Task Note]

            if (input == null) return null;
            if (t == null) return input;    // Don't try to replace if t is NULL

            string returnStr = input;

            if (input.ToUpper().Contains("[TASKPARAM:"))
            {
                // Group 1 is the parameter name between the colon and the closing bracket, used as
                // written. For example, "[TASKPARAM:Task Note]" looks up "Task Note".
                Regex r = new Regex(@"\[TASKPARAM:([^\]]+)\]", RegexOptions.IgnoreCase);
                var matches = r.Matches(input);
                if (matches != null && matches.Count > 0)
                {
                    foreach (Match m in matches)
                    {
                        // [TASKPARAM:(Task Note)] -- Get Task Note value
                        string valueStr = "";
                        // A missing name puts "PARAM_NOT_FOUND" in the output, and any exception
                        // during lookup, such as a null parameter table, puts
                        // "TASKPARAM_SUB_ERROR". Unlike in the date and substring helpers, the
                        // token is always replaced because the Replace sits outside the try.
                        try
                        {
                            valueStr = m.Groups[1].Value;
                            if (t.TaskParameters.ContainsKey(valueStr))
                            {
                                valueStr = t.TaskParameters[valueStr];
                            }
                            else
                            {
                                valueStr = "PARAM_NOT_FOUND";
                            }
                        }
                        catch (Exception)
                        {
                            valueStr = "TASKPARAM_SUB_ERROR";
                        }

                        // Perform replacement
                        returnStr = returnStr.Replace(m.Groups[0].Value, valueStr);
                    }
                }
            }

            return returnStr;
        }

        #region Task Utilities
        /// <summary>
        /// Extension form for a Task's own parameters. It makes the same throwing checks as the
        /// config overload but returns the raw value with no placeholder substitution.
        /// </summary>
        internal static string GetParam(this Task task, string key)
        {
            if (task.TaskParameters == null)
            {
                throw new ArgumentNullException("There is no configuration for this Task Action?");
            }

            if (!task.TaskParameters.ContainsKey(key))
            {
                throw new ArgumentException("The Task configuration is missing keyword: " + key);
            }

            return task.TaskParameters[key];
        }
        #endregion
    }
}
