namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026
{
    using System.Runtime.Serialization;
    using System;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AdminData", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.A" +
        "dmin.Service")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.RelativePathData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.FolderContents))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.DirectoryData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ModelInfoData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.NewFolderData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.DeleteData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.RenameData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.UnlockData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.CancelLockData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockedDescendentsData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.UnlockDescendentsData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ModelHistoryData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ImageData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteOnDestinationData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteOnSourceData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockStateData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServerProperties))]
    public class AdminData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RelativePathData", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.A" +
        "dmin.Service")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.FolderContents))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.DirectoryData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ModelInfoData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.NewFolderData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.DeleteData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.RenameData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.UnlockData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.CancelLockData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockedDescendentsData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.UnlockDescendentsData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ModelHistoryData))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ImageData))]
    public class RelativePathData : AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminData {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PathField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Path {
            get {
                return this.PathField;
            }
            set {
                if ((object.ReferenceEquals(this.PathField, value) != true)) {
                    this.PathField = value;
                    this.RaisePropertyChanged("Path");
                }
            }
        }
    }
}
