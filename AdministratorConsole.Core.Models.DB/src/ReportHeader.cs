/*
 * Turns report column specs into header objects. The column text may carry a parenthesised format
 * and arithmetic operators, and the display text may start with a group name followed by "!". The
 * constructor splits both, marking a column as special when it has a format or an operator, and
 * Parse and ReadFromTable build lists from a comma-separated "column=display" string or from a
 * DataTable's columns. GetOriginalDisplayHeader and GetValueWithoutFormat rebuild parts of the
 * original text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.Models.DB
{
	

	public class ReportHeader
	{
		/// <summary>
		/// The non-greedy group captures the text inside the first pair of parentheses only.
		/// </summary>
		static Regex _ItemMaskSearcher = new Regex(@"\((.*?)\)");
		private static readonly ILog _Log
		   = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Matches any one of + - * / anywhere in the column text, so a hyphen inside a plain name
		/// also counts as an operator.
		/// </summary>
		static Regex _hasOperator = new Regex(@"[\+\-\*/]");

		public string FullValue { get; set; } // 'old_string(#.##)A+B'
		public string CleanValue { get; set; } // 'old_string'
		public string Format { get; set; } // "#.##"
		public bool IsSpecial { get; set; }
		
		public bool HasGroupHeader { get; set; }

		public string GroupHeader { get; set; }

		public string DisplayHeader { get; set; }

		public ReportHeader(string colText, string display)
		{
			var fullValue = colText;
			this.FullValue = colText;
			// Only the first "!" splits the text, and it must come after at least one character:
			// "Costs!Total" gives group "Costs" and header "Total", while "!Total" has index 0, so
			// it keeps no group and stays whole as the header.
			var groupHeaderIndex = display.IndexOf("!");
			HasGroupHeader = groupHeaderIndex > 0;
			if (HasGroupHeader)
			{
				GroupHeader = display.Substring(0, groupHeaderIndex);
				DisplayHeader = display.Substring(groupHeaderIndex + 1);
			}
			else
			{
				this.DisplayHeader = display;
			}
			bool hasOperator = _hasOperator.IsMatch(fullValue);
			// Find the Mask.. at that position and for greater length will be part of the 
			// mask and therefor not a 'custom' field.
			var m = _ItemMaskSearcher.Match(fullValue);
			if (m.Success)
			{
				// For "Area(#.##)" Format becomes "#.##"; with no parentheses Format stays null.
				Format = m.Groups[1].Value;
			}
			IsSpecial = false;
			if (m.Success | hasOperator)
			{
				IsSpecial = true;
				// CleanValue is the text before the first bracket or operator: "Area(#.##)" gives
				// "Area", "A+B" gives "A", and "Floor-Area" gives "Floor".
				int j = fullValue.IndexOfAny(new char[] { '(', '+', '-', '*', '/' });
				if (j > 0)
				{
					CleanValue = fullValue.Substring(0, j);
				}
				else
				{
					// When the text starts with one of those characters, for example "(x)",
					// CleanValue stays null, while IsSpecial and any Format are already set.
					return;
				}
			}
			else
			{
				CleanValue = fullValue;
			}
		}

		public string GetOriginalDisplayHeader()
        {
			
			// Puts back the "!" that the constructor removed; a header with no group, including
			// one that began with "!", is returned unchanged.
			return HasGroupHeader ? GroupHeader + "!" + DisplayHeader : DisplayHeader;
        }

		public string GetValueWithoutFormat()
        {
			// Cuts at the first "(" only, so operators stay: "A+B(#.##)" gives "A+B".
			var index = FullValue.IndexOf("(");
			return index < 0 ? FullValue : FullValue.Substring(0,index);
        }
		public static IList<ReportHeader> Parse(string headerList)
		{
			var ret = new List<ReportHeader>();

			// There is no escaping, so a comma or "=" inside a name or header breaks its pair.
			string[] fields = headerList.Split(',');

			// The HeaderList turns into a string that is formatted 
			// with a set of fields in the format LongName=ColumnName.
			// Iterate them to create the dictionary.
			foreach (string s in fields)
			{
				string[] subFields = s.Split('=');
				// Entries that do not split into exactly two parts, such as "x" or "a=b=c", are
				// skipped without any error.
				if (subFields.Count() == 2)
				{
					ret.Add(new ReportHeader(subFields[0],subFields[1]));
				}
			}
			return ret;
		}
		public static IList<ReportHeader> ReadFromTable(DataTable dt)
		{
			var ret = new List<ReportHeader>();
			foreach (DataColumn dc in dt.Columns)
			{
				// An empty caption falls back to the column name, so every column gets a display
				// header.
				ret.Add(new ReportHeader(dc.ColumnName, string.IsNullOrEmpty(dc.Caption) ? dc.ColumnName : dc.Caption));
			}
			return ret;
		}
	}
}
