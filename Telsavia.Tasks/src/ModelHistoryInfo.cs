using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Telsavia.Tasks.DataAccess;
using log4net;
using Telsavia.Tasks.Debug;
using Telsavia.Tasks.Helpers;

namespace Telsavia.Tasks
{
	/// <summary>
	/// This class helps to keep track of the history of a given model, or as much
	/// as we have tracked down so far. Currently, I know we'll have a comment and a size
	/// for the given version.
	/// </summary>
	class ModelHistoryInfo
	{
		/// <summary>
		/// Plain holder with no checks; each property keeps its default (0, null or
		/// DateTime.MinValue) until it is set.
		/// </summary>
		internal int VersionNumber { get; set; }
		internal string UserName { get; set; }
		internal DateTime Date { get; set; }
		internal int Size { get; set; }
		internal string Comment { get; set; }
		internal string ListOfFiles { get; set; }
	}
}
