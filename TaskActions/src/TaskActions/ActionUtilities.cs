/*
 * Reads action and task parameters and expands placeholder keywords inside strings. The GetParam
 * overloads fetch configuration values, throwing when configuration or key is missing unless a
 * default is given, and expand project-parameter placeholders in what they return. Separate
 * helpers expand custom dates, project-name substrings and task parameters; each returns the text
 * unchanged when its marker is absent.
 */
using System;
using System.Linq;
using TaskActionAPI;

namespace TaskActions
{
    internal static class ActionUtilities
    {
        /// <summary>
        /// Only "[DalrafenProject:" placeholders are expanded here. The other keywords need their
        /// own Replace* helpers.
        /// </summary>
        internal static string GetParam(TaskActionConfig config, string key)
        {
            if (config.Parameters == null) { throw new ArgumentNullException("There is no configuration for this action?"); }
            if (!(config.Parameters.ContainsKey(key))) { throw new ArgumentException("The configuration is missing keyword: " + key); }

            var value = config.Parameters[key];

            // A cheap case-insensitive check keeps the regex from running on values with no
            // placeholder; null or empty values are returned as they are.
            if (!string.IsNullOrEmpty(value) && value.ToUpper().Contains("[DALRAFENPROJECT"))
            {

                value = ReplaceKeywordFromProjectParams(config, value);
            }

            return value;
        }


        /// <summary>
        /// The default is used only when the configuration or key is missing; a present key still
        /// goes through placeholder expansion.
        /// </summary>
        internal static string GetParam(TaskActionConfig config, string key, string defaultValue)
        {
            if (config.Parameters == null) { return defaultValue; }
            if (!(config.Parameters.ContainsKey(key))) { return defaultValue; }
            return GetParam(config, key);
        }


        /// <summary>
        /// Throws FormatException for text that is not a whole number, e.g. "12a"; "-5" returns -5.
        /// </summary>
        internal static int GetParamInt(TaskActionConfig config, string key)
        {
            if (config.Parameters == null) { throw new ArgumentNullException("There is no configuration for this action?"); }
            if (!(config.Parameters.ContainsKey(key))) { throw new ArgumentException("The configuration is missing keyword: " + key); }

            int output = -1;
            if (Int32.TryParse(config.Parameters[key], out output) == false)
            {
                throw new FormatException("The field " + key + " must be an integer value!");
            }

            return output;
        }

        /// <summary>
        /// Only "YES", "TRUE" or "1" in any case give true; any other present value, such as "no"
        /// or "2", returns false rather than the default.
        /// </summary>
        internal static bool GetParamBool(TaskActionConfig config, string key, bool defaultValue = false)
        {
            if (config.Parameters == null) { return defaultValue; }
            if (!(config.Parameters.ContainsKey(key))) { return defaultValue; }

            if (config.Parameters[key].ToUpper() == "YES" || config.Parameters[key].ToUpper() == "TRUE" || config.Parameters[key].ToUpper() == "1")
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// The keyword is escaped so it matches literally and without case, e.g. ("Hi [NAME]",
        /// "[name]", "Bob") gives "Hi Bob"; value is used as a regex replacement pattern, so "$"
        /// sequences in it are interpreted.
        /// </summary>
        internal static string ReplaceKeyword(string input, string keyword, string value)
        {
            if (input == null) { return input; }
            if (keyword == null) { return input; }
            if (value == null) { value = ""; }

            return System.Text.RegularExpressions.Regex.Replace(input, System.Text.RegularExpressions.Regex.Escape(keyword), value, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Each placeholder's name is compared without case to the project parameter keys, and on a
        /// match every occurrence of that exact placeholder text is replaced, e.g. with Site=North
        /// the placeholder naming "site" becomes "North". Names with no matching key stay in the
        /// text.
        /// </summary>
        internal static string ReplaceKeywordFromProjectParams(TaskActionConfig config, string input)
        {
            if (input == null) { return input; }
            if (config.ProjectParameters == null || config.ProjectParameters.Count == 0) { return input; }

            string result = input;

            // The captured name is everything after the colon up to the first closing bracket.
            var regex = new System.Text.RegularExpressions.Regex(@"\[DalrafenProject:([^\]]+)\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var matches = regex.Matches(input);
            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                if (match.Success)
                {
                    string param = match.Groups[1].Value;

                    foreach (var kv in config.ProjectParameters)
                    {
                        if (kv.Key.ToUpper() == param.ToUpper())
                        {
                            result = result.Replace(match.Groups[0].Value, kv.Value);
                        }
                    }

                }
            }


            return result;
        }


        /// <summary>
        /// Replaces only the first custom date token, formatting the local current time with the
        /// text in the parentheses, e.g. "[CustomDate(yyyyMMdd)]" becomes the date as eight digits.
        /// If the format throws, the error is logged and the input comes back unchanged.
        /// </summary>
        internal static string ReplaceCustomDate(string input, Action<string> log = null)
        {
            if (input == null) { return input; }
            string result = input;
            if (input.ToUpper().Contains("[CUSTOMDATE"))
            {
                if (log != null) { log("Parsing Custom Date Format..."); }

                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\[CustomDate\((.+)\)\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                var match = regex.Match(input);
                if (match.Success)
                {
                    string substituteValue = "";
                    try
                    {
                        substituteValue = DateTime.Now.ToString(match.Groups[1].Value);
                        result = result.Replace(match.Groups[0].Value, substituteValue);
                    }
                    catch (Exception ex)
                    {
                        if (log != null) { log("Error parsing custom date: " + ex); }
                        substituteValue = "DATE_ERROR";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A positive number keeps that many leading characters of the project name, a negative one
        /// keeps that many trailing ones, e.g. "ABC123" with (3) gives "ABC" and with (-3) gives
        /// "123". Zero or non-numeric text replaces the token with an empty string; a length past
        /// the name's size throws, is logged, and leaves that token in place.
        /// </summary>
        internal static string ReplaceProjectSubstring(string input, string project, Action<string> log = null)
        {
            if (input == null) { return input; }
            string result = input;
            if (input.ToUpper().Contains("[PROJECT:"))
            {
                if (log != null) { log("Parsing Project Substring..."); }

                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\[Project:\(([^\]]+)\)\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                var matches = regex.Matches(input);
                if (matches != null && matches.Count > 0)
                {
                    foreach (System.Text.RegularExpressions.Match match in matches)
                    {
                        string substituteValue = "";
                        try
                        {
                            int result_val = -99;
                            if (int.TryParse(match.Groups[1].Value, out result_val))
                            {
                                if (result_val > 0) { substituteValue = project.Substring(0, result_val); }
                                if (result_val < 0) { substituteValue = project.Substring((project.Length) + result_val); }
                            }
                            result = result.Replace(match.Groups[0].Value, substituteValue);
                        }
                        catch (Exception ex)
                        {
                            if (log != null) { log($"Error parsing Project Substring({match.Groups[0].Value}): {ex}"); }
                            substituteValue = "PROJ_SUBSTRING_ERROR";
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Each [TASKPARAM:key] is replaced by the task's value for key, or "PARAM_NOT_FOUND" when
        /// absent; an exception during lookup substitutes "TASKPARAM_SUB_ERROR". A null task
        /// returns the input unchanged.
        /// </summary>
        public static string ReplaceTaskParam(string input, Task t)
        {
            if (input == null) { return null; }
            if (t == null) { return input; }
            string result = input;
            if (input.ToUpper().Contains("[TASKPARAM:"))
            {
                

                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\[TASKPARAM:([^\]]+)\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                var matches = regex.Matches(input);
                if (matches != null && matches.Count > 0)
                {
                    foreach (System.Text.RegularExpressions.Match match in matches)
                    {
                        string substituteValue = "";
                        try
                        {
                            substituteValue = match.Groups[1].Value;
                            if (t.TaskParameters.ContainsKey(substituteValue))
                            {
                                substituteValue = t.TaskParameters[substituteValue];
                            }else
                            {
                                substituteValue = "PARAM_NOT_FOUND";
                            }
                          }
                        catch (Exception)
                        {
                            substituteValue = "TASKPARAM_SUB_ERROR";
                        }

                        // Runs outside the try, so the marker text is substituted even after a
                        // lookup error.
                        result = result.Replace(match.Groups[0].Value, substituteValue);
                    }
                }
            }

            return result;

        }
        /// <summary>
        /// Extension form for tasks that returns the raw value with no placeholder expansion,
        /// unlike the configuration GetParam.
        /// </summary>
        internal static string GetParam(this Task task, string key)
        {
            if (task.TaskParameters == null) { throw new ArgumentNullException("There is no configuration for this Task Action?"); }
            if (!(task.TaskParameters.ContainsKey(key))) { throw new ArgumentException("The Task configuration is missing keyword: " + key); }
            return task.TaskParameters[key];
        }


    }




}
