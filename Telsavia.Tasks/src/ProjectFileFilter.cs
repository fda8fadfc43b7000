using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Telsavia.Tasks
{
	public class ProjectFileFilter
	{
		public enum FilterTypeEnum
		{
			Unknown,
			StartsWith,
			EndsWith,
			Contains,
			Regex,
			Equals
		}

		bool _Include = true;
		string _FilterType = null;
		string _Text = null;
		Regex _regex = null;
		FilterTypeEnum _fType = FilterTypeEnum.Unknown;
		private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public bool Include { get { return _Include; } }
		public string FilterType { get { return _FilterType; } }
		public string Text { get { return _Text; } }

		public ProjectFileFilter(bool include, string filterType, string text)
		{
			this._Include = include;
			this._FilterType = filterType;
			// Backslashes become forward slashes except in a regex, where they act as escapes. A
			// null filter type leaves the text as it is and then fails in setup. A null text fails
			// here for any other type.
			if (filterType != null && filterType.ToUpper() != "REGEX")
				this._Text = text.Replace('\\', '/');
			else
				this._Text = text;
			
			// Parsing here makes an unknown type name or a bad regex throw at construction rather
			// than on the first Test.
			setup();
		}


		public override string ToString()
		{
			return (_Include ? "Include" : "Exclude") + " " + _FilterType + " " + _Text;
		}

		/// <summary>
		/// Evaluates the filter against the given text.
		/// </summary>
		/// <param name="text">The text to test (leading '/' are trimmed for StartsWith and Equals).</param>
		/// <returns></returns>
		public bool Test(string text)
		{
			setup();
			if (text == null)
				text = string.Empty;

			switch (_fType)
			{
				case FilterTypeEnum.Contains:

					// In case we have an exclusion filter of filename-only only found in the root (as /xyz.rvt) then we don't want to match at /abc/xyz.rvt -
					if(_Text.StartsWith("/") && _Text.ToUpper().EndsWith(".RVT") && !text.StartsWith("/") &&  _Text.Length == text.Length + 1)
						return text.ToUpper() == _Text.TrimStart(new char[] { '/' }).ToUpper();
					return text.ToUpper().Contains(_Text.ToUpper());

				case FilterTypeEnum.EndsWith:
					return text.ToUpper().EndsWith(_Text.ToUpper());

				case FilterTypeEnum.StartsWith:
					// Leading slashes are trimmed on both sides, so "/docs" matches "docs/x.txt".
					return text.TrimStart(new char[] { '/' }).ToUpper().StartsWith(_Text.TrimStart(new char[] { '/' }).ToUpper());

				case FilterTypeEnum.Regex:
					_log.Debug("Evaluating FileFilter Regex: " + _Text + " against: " + text);
					// On a miss, the regex is retried with "//" prepended and with exactly one
					// leading slash, so "a/b.rvt" can match a pattern anchored on "/a".
					if (!this._regex.IsMatch(text))
					{
						// Path separators may differ between hosts,
						// so also try the path with leading slashes

						if (this._regex.IsMatch("//" + text))
							return true;

						// Single  slash may have an issue, but preserving the previous behavior
						if (this._regex.IsMatch("/" + text.TrimStart('/')))
							return true;

						// no match ...

						return false;
					}
					return true;

				case FilterTypeEnum.Equals:
					return string.Compare(text.TrimStart(new char[] { '/' }), _Text.TrimStart(new char[] { '/' }), true) == 0;

				default:
					throw new ApplicationException("Unrecognized Filter Type: " + _fType.ToString());
			}
		}

		private void setup()
		{
			// Parsed only once. A type name that is not an enum member throws from Enum.Parse.
			if (this._fType == FilterTypeEnum.Unknown)
			{
				this._fType = (FilterTypeEnum)Enum.Parse(typeof(FilterTypeEnum), _FilterType, true);
				if (_fType == FilterTypeEnum.Regex)
				{
					try
					{
						// some text data models use regex for file exclusion matching even though filters are case-insensitive
						// so use ignorecase by default ....
						if (string.IsNullOrEmpty(_Text))
							throw new ApplicationException("Why is Regex value null/empty for this FileFilter?");
						this._regex = new Regex(_Text, RegexOptions.IgnoreCase);
					}
					catch
					{
						_log.Error("Error in Project FileFilter Regex: " + _Text);
						throw;
					}

				}
			}
		}

		public static List<ProjectFileFilter> CreateFromDB(IList<FileFilter> filters)
		{
			// Null input gives null, not an empty list.
			if (filters == null)
				return null;

			List<ProjectFileFilter> results = new List<ProjectFileFilter>();
			foreach (var item in filters)
				results.Add(new ProjectFileFilter(item.Include, item.FilterType, item.Text));

			return results;
		}



	}
}
