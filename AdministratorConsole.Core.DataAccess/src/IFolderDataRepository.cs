using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
	/// <summary>
	/// The folders and models of a project type's file store, as the console browses and edits
	/// them. Plug-ins export it through MEF under a contract name (the Revit Server 2026 one as
	/// "2026dataaccess"). Paths may use '#' for '/'; the string results are "" on success or an
	/// error message.
	/// </summary>
	public interface IFolderDataRepository
	{
		void Initialize(Project project, IList<ProjectPluginSettingValue> projectTypeSettings, string projectArtifactPath, string databaseConnectionString);
		Project[] GetProjectList();
		bool FileExists(string filePath);
		bool DirectoryExists(string directoryPath);
		bool DirectoryHasChildren(string directoryPath);
		RevitFile GetFileDetails(string folderName, string directoryPath);
		RevitFile GetFileHistory(string folderName, string directoryPath);
		RevitFolder GetDirectoryDetails(string directoryPath);
		RevitFolder GetDirectoryContents(string folderName, string directoryPath);
		string AddFolder(string projectName, string relativePath, string newFolderName);
		string UpdateFile(string relativePath, string newFileName);
		string UpdateFolder(string relativePath, string newFolderName);
		string DeleteFolder(string relativePath);
		string DeleteRootFolder(string projectName);
		string PasteCutFolder(string sourceFolder, string targetFolder);
		string PasteCopyFolder(string sourceFolder, string targetFolder);
		string PasteCutFile(string sourceFolder, string targetFolder);
		string PasteCopyFile(string sourceFolder, string targetFolder);
	}
}
