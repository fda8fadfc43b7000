/*
 * Finds each Evaluate{...} block in a template, evaluates the text between the braces with
 * ExpressionHelper, and writes the result back in place of the block. A null result becomes an
 * empty string. A thrown exception is logged and becomes the literal [ERROR EVALUATING], so one
 * bad expression does not stop the remaining blocks from being processed.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using log4net;
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers
{
    public static class ExpressionCommandParser
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string GetParsedToken(IDataSheet dataSheet, string templateContent)
        {
            _Log.Debug("Starting template keyword marker replacements");
            // The lazy .+? stops at the first closing brace, so an expression cannot contain '}'.
            // Case is ignored, so evaluate{...} also matches.
            Regex exeRegex = new Regex(@"Evaluate\{(.+?)\}", RegexOptions.IgnoreCase);

            // Matches are taken from the string as it was before the loop, so replacements made
            // inside the loop do not change which blocks are visited.
            foreach (Match match in exeRegex.Matches(templateContent))
            {
                string matchValue = match.Groups[0].Value;
                string expression = match.Groups[1].Value;

                _Log.Debug($"Found Expression: {expression}. Evaluating.");
                string result = "";
                try
                {
                    var evaluation = ExpressionHelper.Evaluate(expression);
                    if (evaluation != null)
                    {
                        result = evaluation.ToString();
                    }
                }
                catch (Exception ex)
                {
                    _Log.Error($"Error evaluating expression: {matchValue}", ex);
                    result = "[ERROR EVALUATING]";
                }
                // Every identical block is replaced at once, so a later identical match finds
                // nothing left to replace.
                templateContent = templateContent.Replace(matchValue, result);
            }
            return templateContent;
        }
    }
}
