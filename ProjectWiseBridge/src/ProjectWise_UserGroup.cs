/*
 * Reads ProjectWise user groups into plain property holders. Each lookup first asks the API to
 * select a set of groups, then reads ID, name, description, type and security provider for each
 * index in that set. GetUserGroupFromProjectWise therefore depends on a select call made just
 * before it. GetUserGroup returns null when its select does not return 1, and the list methods
 * return an empty list when the count is zero or negative.
 */
using System.Collections.Generic;

namespace ProjectWiseBridge
{
	public class ProjectWiseUserGroup
	{
		private int m_intGroupId;

		private string m_strGroupName;

		private string m_strDescription;

		private string m_strGroupType;

		private string m_strSecurityProvider;

		public int GroupId
		{
			get
			{
				return m_intGroupId;
			}
			set
			{
				m_intGroupId = value;
			}
		}

		public string GroupName
		{
			get
			{
				return m_strGroupName;
			}
			set
			{
				m_strGroupName = value;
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

		public string GroupType
		{
			get
			{
				return m_strGroupType;
			}
			set
			{
				m_strGroupType = value;
			}
		}

		public string SecurityProvider
		{
			get
			{
				return m_strSecurityProvider;
			}
			set
			{
				m_strSecurityProvider = value;
			}
		}
	}
	public class ProjectWiseUserGroups : ProjectWiseBase
	{
		public ProjectWiseUserGroups(ProjectWise oLORRATIX)
			: base(oLORRATIX)
		{
		}

		/// <summary>
		/// The index names a row of the most recent group selection, and all five properties are
		/// read from that same row.
		/// </summary>
		private ProjectWiseUserGroup GetUserGroupFromProjectWise(int intIndex)
		{
			return new ProjectWiseUserGroup
			{
				GroupId = ProjectWiseAPI.aaApi_GetGroupNumericProperty(USER_GROUP_PROP.ID, intIndex),
				GroupName = ProjectWiseAPI.aaApi_GetGroupStringProperty(USER_GROUP_PROP.NAME, intIndex),
				Description = ProjectWiseAPI.aaApi_GetGroupStringProperty(USER_GROUP_PROP.DESC, intIndex),
				GroupType = ProjectWiseAPI.aaApi_GetGroupStringProperty(USER_GROUP_PROP.TYPE, intIndex),
				SecurityProvider = ProjectWiseAPI.aaApi_GetGroupStringProperty(USER_GROUP_PROP.SECPROVIDER, intIndex)
			};
		}

		public ProjectWiseUserGroup GetUserGroup(int intUserGroupID)
		{
			ProjectWiseUserGroup result = null;
			// Only a return of exactly 1 is treated as found, and the single row is then read at
			// index 0.
			if (ProjectWiseAPI.aaApi_SelectGroup(intUserGroupID) == 1)
			{
				result = GetUserGroupFromProjectWise(0);
			}
			return result;
		}

		public List<ProjectWiseUserGroup> GetAllUserGroups()
		{
			List<ProjectWiseUserGroup> list = new List<ProjectWiseUserGroup>();
			// The select returns the number of rows, so a zero or negative value skips the loop
			// and leaves the list empty.
			int num = ProjectWiseAPI.aaApi_SelectAllGroups();
			for (int i = 0; i < num; i++)
			{
				ProjectWiseUserGroup userGroupFromProjectWise = GetUserGroupFromProjectWise(i);
				if (userGroupFromProjectWise != null)
				{
					list.Add(userGroupFromProjectWise);
				}
			}
			return list;
		}

		public List<ProjectWiseUserGroup> GetGroupsByMembership(int intCurrentUserID)
		{
			List<ProjectWiseUserGroup> list = new List<ProjectWiseUserGroup>();
			// The select's return is not used here. The loop bound comes from aaApi_GetGroupCount,
			// read after the selection.
			ProjectWiseAPI.aaApi_SelectGroupsByUser(intCurrentUserID);
			int num = ProjectWiseAPI.aaApi_GetGroupCount();
			for (int i = 0; i < num; i++)
			{
				ProjectWiseUserGroup userGroupFromProjectWise = GetUserGroupFromProjectWise(i);
				// Groups whose type string comes back null are left out of the result.
				if (userGroupFromProjectWise != null && userGroupFromProjectWise.GroupType != null)
				{
					list.Add(userGroupFromProjectWise);
				}
			}
			return list;
		}
	}
}
