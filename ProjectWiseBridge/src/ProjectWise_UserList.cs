/*
 * Reads ProjectWise user lists into plain property holders. Each lookup first asks the API to
 * select a set of lists, then reads ID, name, description, type and owner for each index in that
 * set. GetUserListFromProjectWise therefore depends on a select call made just before it.
 * GetUserList returns null when its select does not return 1, and the list methods return an empty
 * list when the count is zero or negative.
 */
using System.Collections.Generic;

namespace ProjectWiseBridge
{
	public class ProjectWiseUserList
	{
		private int m_intListId;

		private string m_strListName;

		private string m_strDescription;

		private string m_strListType;

		private string m_strOwner;

		public int ListId
		{
			get
			{
				return m_intListId;
			}
			set
			{
				m_intListId = value;
			}
		}

		public string ListName
		{
			get
			{
				return m_strListName;
			}
			set
			{
				m_strListName = value;
			}
		}

		public string Description
		{
			get
			{
				return m_strDescription;
			}
			set
			{
				m_strDescription = value;
			}
		}

		public string ListType
		{
			get
			{
				return m_strListType;
			}
			set
			{
				m_strListType = value;
			}
		}

		public string Owner
		{
			get
			{
				return m_strOwner;
			}
			set
			{
				m_strOwner = value;
			}
		}
	}
	public class ProjectWiseUserLists : ProjectWiseBase
	{
		public ProjectWiseUserLists(ProjectWise oLORRATIX)
			: base(oLORRATIX)
		{
		}

		/// <summary>
		/// The index names a row of the most recent user-list selection, and all five properties
		/// come from that row.
		/// </summary>
		private ProjectWiseUserList GetUserListFromProjectWise(int intIndex)
		{
			return new ProjectWiseUserList
			{
				ListId = ProjectWiseAPI.aaApi_GetUserListNumericProperty(USER_LIST_PROP.ID, intIndex),
				ListName = ProjectWiseAPI.aaApi_GetUserListStringProperty(USER_LIST_PROP.NAME, intIndex),
				Description = ProjectWiseAPI.aaApi_GetUserListStringProperty(USER_LIST_PROP.DESC, intIndex),
				ListType = ProjectWiseAPI.aaApi_GetUserListStringProperty(USER_LIST_PROP.TYPE, intIndex),
				Owner = ProjectWiseAPI.aaApi_GetUserListStringProperty(USER_LIST_PROP.OWNER, intIndex)
			};
		}

		public ProjectWiseUserList GetUserList(int intUserListID)
		{
			ProjectWiseUserList result = null;
			// Only a return of exactly 1 counts as found, and the row is then read at index 0.
			if (ProjectWiseAPI.aaApi_SelectUserList(intUserListID) == 1)
			{
				result = GetUserListFromProjectWise(0);
			}
			return result;
		}

		public List<ProjectWiseUserList> GetAllUserLists()
		{
			List<ProjectWiseUserList> list = new List<ProjectWiseUserList>();
			// The select's return is the row count, so zero or a negative value yields an empty
			// list.
			int num = ProjectWiseAPI.aaApi_SelectAllUserLists();
			for (int i = 0; i < num; i++)
			{
				ProjectWiseUserList userListFromProjectWise = GetUserListFromProjectWise(i);
				if (userListFromProjectWise != null)
				{
					list.Add(userListFromProjectWise);
				}
			}
			return list;
		}

		public List<ProjectWiseUserList> GetUserListsByMembership(int intCurrentUserID)
		{
			List<ProjectWiseUserList> list = new List<ProjectWiseUserList>();
			// Selects by the given user ID with fixed USRLST_TYPE.ACCE, USRLST_OWNER.GLOBAL and
			// USRLST_MGRTYPE.USER arguments. The value returned here bounds the loop below.
			int num = ProjectWiseAPI.aaApi_SelectUserListsByMembers(USRLST_TYPE.ACCE, USRLST_OWNER.GLOBAL, USRLST_MGRTYPE.USER, intCurrentUserID);
			for (int i = 0; i < num; i++)
			{
				ProjectWiseUserList userListFromProjectWise = GetUserListFromProjectWise(i);
				if (userListFromProjectWise != null)
				{
					list.Add(userListFromProjectWise);
				}
			}
			return list;
		}
	}
}
