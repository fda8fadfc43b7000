using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;

namespace Telsavia.Tasks
{
	public class RevitFile
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Describes build1 relative to build2.
		/// </summary>
		public enum BuildComparisonEnum
		{
			Unknown = 0,
			Older = 1,
			Equal = 2,
			Later = 3
		}

		public RevitFile()
		{
			this.Include = true;
		}

		public string FullPath { get; set; }
		public string Project { get; set; }

		string _relativePath = string.Empty;
		public string RelativePath
		{
			get { return _relativePath; }
			set { setRelative(value); }
		}
		public bool Include { get; set; }
		public long ModelFileSize { get; set; }
		public long SupportFileSize { get; set; }

		// RelativePath Property implemented as a function to annotate file Paths values with a flag.
		// This is being done to be able to identify cases where users relocated projects to a network location
		// as opposed to having the file in the local computer.
		void setRelative(string val)
		{
			// Null and empty are stored unchanged. Any other value loses its leading slashes so
			// the lookup key is the same either way.
			if (string.IsNullOrEmpty(val))
			{
				_relativePath = val;
				return;
			}

			// this is important because this is what is used as the primary key to lookup files
			_relativePath = val.TrimStart(new[] { '\\', '/' });
		}

		public override string ToString()
		{
			return RelativePath;
		}

		/// <summary>
		/// Returns the four-digit year and sets buildNumber. For example, "Autodesk Revit 2014
		/// (Build: 20131010_1500(x64))" gives 2014 and " 20131010_1500(x64)", with a leading space.
		/// "2015" alone gives 2015 and "". A string beginning "2014..." gives 2014 with the whole
		/// string as buildNumber. Anything else returns -4.
		/// </summary>
		public static int getBuildNumberFromString(string build1, ref string buildNumber)
		{
			Regex regBuildYear = new Regex(".*Autodesk Revit.+(20[0-9][0-9]).+\\(Build:(.+)\\)", RegexOptions.IgnoreCase);
			Match matchBuildYear = regBuildYear.Match(build1);

			Regex regBuildYearOnly = new Regex(@"^20[0-9][0-9]$", RegexOptions.IgnoreCase);
			Match matchBuildYearOnly = regBuildYearOnly.Match(build1);

			Regex regBuildICO = new Regex(@"^(20[0-9][0-9]).+", RegexOptions.IgnoreCase);
			Match matchBuildIcon = regBuildICO.Match(build1);

			int buildNum;
			buildNumber = "";

			// Autodesk Revit 2014 (Build: 20131010_1500(x64))			
			if (matchBuildYear.Success)
			{
				if (!int.TryParse(matchBuildYear.Groups[1].Value, out buildNum))
				{
					log.Error("Error trying to parse build number1: " + build1 + " match value: " + matchBuildYear.Groups[1].Value);
					return -2;
				}

				buildNumber = matchBuildYear.Groups[2].Value;
			}
			else if (matchBuildYearOnly.Success)
			{
				if (!int.TryParse(matchBuildYearOnly.Groups[0].Value, out buildNum))
				{
					log.Error("Error trying to parse build number2: " + build1 + " match value: " + matchBuildYearOnly.Groups[0].Value);
					return -3;
				}
			}
			else
			{
				// very old ICO file format has value in it like:
				// 2014 Model VERSIONINFO: Version="20121010_1500(x64)"
				if (!int.TryParse(matchBuildIcon.Groups[1].Value, out buildNum))
				{
					log.Error("Error trying to parse build number3: " + build1 + " match value: " + matchBuildIcon.Groups[1].Value);
					return -4;
				}

				// we allow this, but no sense returning since there's no (Build:...) match.
				buildNumber = matchBuildIcon.Groups[0].Value;
			}

			return buildNum;
		}


		/// <summary>
		/// Exact full strings treated as equal builds. Either argument may be the key, but there is
		/// no trimming or case folding.
		/// </summary>
		static Dictionary<string, string> _EquivalentBuilds = new Dictionary<string, string>
		{
			{ "Autodesk Revit 2015 (Build: 20140903_1530(x64))", "Autodesk Revit 2015 (Build: 20140905_0730(x64))" },
			{ "Autodesk Revit 2015 (Build: 20150127_1515(x64))", "Autodesk Revit 2015 (Build: 20150127_0715(x64))" },
			{ "Autodesk Revit 2015 (Build: 20141119_1515(x64))", "Autodesk Revit 2015 (Build: 20141119_0715(x64))" },
			{ "Autodesk Revit 2015 (Build: 20150303_1515(x64))", "Autodesk Revit 2015 (Build: 20150303_0715(x64))" },
			{ "Autodesk Revit 2015 (Build: 20150512_1015(x64))", "Autodesk Revit 2015 (Build: 20150511_0715(x64))" },
			{ "Autodesk Revit 2015 (Build: 20150702_1515(x64))", "Autodesk Revit 2015 (Build: 20150704_0715(x64))" },
			{ "Autodesk Revit 2015 (Build: 20151007_1515(x64))", "Autodesk Revit 2015 (Build: 20151008_0715(x64))" },
		};

		public static BuildComparisonEnum CompareBuilds(string build1, string build2)
		{
			if (build1 == null)
			{
				throw new ArgumentNullException("build1");
			}

			if (build2 == null)
			{
				throw new ArgumentNullException("build2");
			}

			string buildNum1 = "";
			string buildNum2 = "";

			int year1 = getBuildNumberFromString(build1, ref buildNum1);		// gets the "20131010_1500" in:  Autodesk Revit 2014 (Build: 20131010_1500(x64))
			int year2 = getBuildNumberFromString(build2, ref buildNum2);		// and year part from the same

			// some users chose different build numbers (Revit developers have detested this practice). when it occurs its startling
			// but typically we can resolve the build times by ignoring the build color (x64/x86) and identifying the year that each 
			// was made in. Some other inconsistentices make other versions equal too, so we store a hashtable of know-good-equivalents
			// and check those before reporting versions are invalid.
			bool equiv = false;
			// Year-only strings have an empty build part, so they skip this exact match.
			if (!string.IsNullOrEmpty(buildNum1) && !string.IsNullOrEmpty(buildNum2))
			{
				equiv = (buildNum1 == buildNum2);
				if (equiv)
				{
					return BuildComparisonEnum.Equal;
				}
			}

			if (!equiv)
			{
				if (_EquivalentBuilds.ContainsKey(build1))
				{
					equiv = _EquivalentBuilds[build1] == build2;
					if (equiv)
					{
						return BuildComparisonEnum.Equal;
					}
				}
				else if (_EquivalentBuilds.ContainsKey(build2))
				{
					equiv = _EquivalentBuilds[build2] == build1;
					if (equiv)
					{
						return BuildComparisonEnum.Equal;
					}
				}
			}
			// The year decides before any date is compared. A failed parse returns a negative
			// year, so such a string counts as Older than any parsed one: -4 against 2015 gives
			// Older.
			if (year1 != year2)
			{
				if (year1 < year2)
				{
					return BuildComparisonEnum.Older;
				}
				else if (year1 > year2)
				{
					return BuildComparisonEnum.Later;
				}
			}

			// Only the eight-digit date is compared. 20131010_1500 and 20131010_0900 are Equal,
			// and the time and platform are ignored.
			Regex reg = new Regex(".*([0-9]{8})_([0-9]{4})\\((.+)\\)");
			Match m1 = reg.Match(build1);
			Match m2 = reg.Match(build2);

			if (m1.Success && m2.Success)
			{
				int revDate1 = int.Parse(m1.Groups[1].Value);
				int revDate2 = int.Parse(m2.Groups[1].Value);

				if (revDate1 < revDate2)
				{
					return BuildComparisonEnum.Older;
				}
				else if (revDate1 == revDate2)
				{
					return BuildComparisonEnum.Equal;
				}
				else if (revDate1 > revDate2)
				{
					return BuildComparisonEnum.Later;
				}

				return BuildComparisonEnum.Unknown;
			}

			// Neither string, or only one, carries a date. In that case the same year counts as
			// Equal.
			if (year1 == year2)
			{
				return BuildComparisonEnum.Equal;
			}

			return BuildComparisonEnum.Unknown;

		}
	}
}
