/*
 * Runs a SQL select through the ProjectWise API while constructing, then copies every returned
 * cell into a rows-by-columns string array that GetResults hands back. When the select reports -1,
 * no array is built and GetResults returns null.
 */
using System;
using System.Runtime.InteropServices;

namespace ProjectWiseBridge
{
	public class ProjectWiseSqlQuery : ProjectWiseBase
	{
		private string[,] _saQueryResults;

		public unsafe ProjectWiseSqlQuery(ProjectWise oLORRATIX, string sSQL, AASQLBINDCOL[] bindColumns)
			: base(oLORRATIX)
		{
			int num = -1;
			// The first element is pinned so that its address can go into the bind request, so an
			// empty bindColumns array fails here before any query runs.
			fixed (AASQLBINDCOL* ptr = &bindColumns[0])
			{
				IntPtr rgBindCols = new IntPtr(ptr);
				AABINDREQ aABINDREQ = new AABINDREQ((uint)bindColumns.GetLength(0), rgBindCols);
				IntPtr ptr2 = Marshal.AllocHGlobal(Marshal.SizeOf(aABINDREQ));
				Marshal.StructureToPtr((object)aABINDREQ, ptr2, fDeleteOld: false);
				int lpMaxColEntries = 0;
				num = ProjectWiseAPI.aaApi_SqlSelect(sSQL, ref aABINDREQ, ref lpMaxColEntries);
				Marshal.FreeHGlobal(ptr2);
				if (num == -1)
				{
					return;
				}
				// The select returns the row count and sets the column count. For example, 3 rows
				// and 2 columns give a 3 by 2 array filled by six GetData calls.
				_saQueryResults = new string[num, lpMaxColEntries];
				for (int i = 0; i < num; i++)
				{
					for (int j = 0; j < lpMaxColEntries; j++)
					{
						_saQueryResults[i, j] = ProjectWiseAPI.aaApi_SqlSelectGetData(i, j);
					}
				}
			}
			num = 1;
		}

		public string[,] GetResults()
		{
			return _saQueryResults;
		}
	}
}
