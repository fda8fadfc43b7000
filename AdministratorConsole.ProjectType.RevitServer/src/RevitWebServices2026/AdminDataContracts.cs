/*
 * Declares the serializable types exchanged with the Revit Server admin service for 2026. These
 * are enums for paste and lock kinds, and classes for folder contents, models and their locks,
 * directory counts and model history. Each type's DataContract namespace must match the service's
 * schema, or DataContractSerializer will not map incoming elements onto these members. Classes
 * without members of their own serialize only what their base declares.
 */
namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026 {
    using System;
    using System.Runtime.Serialization;
    
    // The data contracts of the Revit Server admin service that the 2026 messages carry, under the
    // AdminData / RelativePathData bases that name them as known types. The members are the ones
    // Revit2026FolderDataRepository reads.
    
    [DataContract(Name="PasteAction", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public enum PasteAction : int {
        /// <summary>
        /// EnumMember without a Value serializes each member by its name, so renaming Copy or Move
        /// changes the text sent and expected; the numbers matter only inside this code.
        /// </summary>
        [EnumMember()] Copy = 0,
        [EnumMember()] Move = 1,
    }
    
    /// <summary>
    /// The explicit contract Name keeps the wire name fixed even if the C# type is renamed.
    /// </summary>
    [DataContract(Name="ModelLockOptions", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public enum ModelLockOptions : int {
        /// <summary>
        /// Read and Write likewise travel by name, not by number.
        /// </summary>
        [EnumMember()] Read = 0,
        [EnumMember()] Write = 1,
    }
    
    [DataContract(Name="ModelLockType", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public enum ModelLockType : int {
        /// <summary>
        /// Data and Permissions likewise travel by name.
        /// </summary>
        [EnumMember()] Data = 0,
        [EnumMember()] Permissions = 1,
    }
    
    /// <summary>
    /// One folder's listing: the folder's own lock state plus its direct subfolders and models.
    /// </summary>
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class FolderContents : RelativePathData {
        /// <summary>
        /// Data members without Name or Order are written under their property names in
        /// alphabetical order, so renaming a property changes both its element name and its
        /// position.
        /// </summary>
        [DataMember()] public LockState LockState { get; set; }
        [DataMember()] public FolderData[] Folders { get; set; }
        [DataMember()] public ModelData[] Models { get; set; }
    }
    
    /// <summary>
    /// With no Name given, the contract name is the class name itself, so renaming this class
    /// breaks the mapping.
    /// </summary>
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class FolderData {
        [DataMember()] public string Name { get; set; }
        [DataMember()] public LockState LockState { get; set; }
        [DataMember()] public bool HasContents { get; set; }
    }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class ModelData {
        [DataMember()] public string Name { get; set; }
        [DataMember()] public LockState LockState { get; set; }
        /// <summary>
        /// The locks still in progress on this model, each described by a ModelLockData.
        /// </summary>
        [DataMember()] public ModelLockData[] ModelLocksInProgress { get; set; }
    }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class ModelLockData {
        [DataMember()] public string UserName { get; set; }
        [DataMember()] public string ModelPath { get; set; }
        [DataMember()] public ModelLockType ModelLockType { get; set; }
        [DataMember()] public ModelLockOptions ModelLockOptions { get; set; }
        [DataMember()] public DateTime TimeStamp { get; set; }
    }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class DirectoryData : RelativePathData {
        [DataMember()] public int FolderCount { get; set; }
        [DataMember()] public int ModelCount { get; set; }
    }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class ModelHistoryData : RelativePathData {
        /// <summary>
        /// One ModelHistoryItem per stored version of the model.
        /// </summary>
        [DataMember()] public ModelHistoryItem[] Items { get; set; }
    }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class ModelHistoryItem {
        /// <summary>
        /// One stored version of a model, with its number, date, user, model and support sizes and
        /// comment.
        /// </summary>
        [DataMember()] public int VersionNumber { get; set; }
        [DataMember()] public DateTime Date { get; set; }
        [DataMember()] public string User { get; set; }
        [DataMember()] public long ModelSize { get; set; }
        [DataMember()] public long SupportSize { get; set; }
        [DataMember()] public string Comment { get; set; }
    }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class ServerProperties : AdminData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class ModelInfoData : RelativePathData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class NewFolderData : RelativePathData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class DeleteData : RelativePathData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class RenameData : RelativePathData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class PasteData : AdminData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class PasteOnDestinationData : AdminData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class PasteOnSourceData : AdminData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class LockData : RelativePathData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class UnlockData : RelativePathData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class CancelLockData : RelativePathData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class LockStateData : AdminData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class LockedDescendentsData : RelativePathData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class UnlockDescendentsData : RelativePathData { }
    
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Service")]
    public class ImageData : RelativePathData { }
}
