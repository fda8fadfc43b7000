namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026 {


    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceSessionToken", Namespace="http://Autodesk.RevitServer.Enterprise.DataContract.SessionToken")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ServiceModelSessionToken))]
    public class ServiceSessionToken : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccountGUIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ClientMachineNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OperationGUIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProjectGUIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UserName SSO_UserNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TenantGUIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UserName UserNameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountGUID {
            get {
                return this.AccountGUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.AccountGUIDField, value) != true)) {
                    this.AccountGUIDField = value;
                    this.RaisePropertyChanged("AccountGUID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ClientMachineName {
            get {
                return this.ClientMachineNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ClientMachineNameField, value) != true)) {
                    this.ClientMachineNameField = value;
                    this.RaisePropertyChanged("ClientMachineName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OperationGUID {
            get {
                return this.OperationGUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.OperationGUIDField, value) != true)) {
                    this.OperationGUIDField = value;
                    this.RaisePropertyChanged("OperationGUID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProjectGUID {
            get {
                return this.ProjectGUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.ProjectGUIDField, value) != true)) {
                    this.ProjectGUIDField = value;
                    this.RaisePropertyChanged("ProjectGUID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UserName SSO_UserName {
            get {
                return this.SSO_UserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.SSO_UserNameField, value) != true)) {
                    this.SSO_UserNameField = value;
                    this.RaisePropertyChanged("SSO_UserName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TenantGUID {
            get {
                return this.TenantGUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.TenantGUIDField, value) != true)) {
                    this.TenantGUIDField = value;
                    this.RaisePropertyChanged("TenantGUID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UserName UserName {
            get {
                return this.UserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.UserNameField, value) != true)) {
                    this.UserNameField = value;
                    this.RaisePropertyChanged("UserName");
                }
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

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserName", Namespace="http://Autodesk.RevitServer.Enterprise.DataContract.Model")]
    public class UserName : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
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

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceModelSessionToken", Namespace="http://Autodesk.RevitServer.Enterprise.DataContract.SessionToken")]
    public class ServiceModelSessionToken : ServiceSessionToken {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LocalCopyGUIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ModelIdentity ModelIdentityField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LocalCopyGUID {
            get {
                return this.LocalCopyGUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.LocalCopyGUIDField, value) != true)) {
                    this.LocalCopyGUIDField = value;
                    this.RaisePropertyChanged("LocalCopyGUID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ModelIdentity ModelIdentity {
            get {
                return this.ModelIdentityField;
            }
            set {
                if ((object.ReferenceEquals(this.ModelIdentityField, value) != true)) {
                    this.ModelIdentityField = value;
                    this.RaisePropertyChanged("ModelIdentity");
                }
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ModelIdentity", Namespace="http://Autodesk.RevitServer.Enterprise.DataContract.Model")]
    public class ModelIdentity : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private GUIDValue IdentityGUIDField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GUIDValue IdentityGUID {
            get {
                return this.IdentityGUIDField;
            }
            set {
                if ((this.IdentityGUIDField.Equals(value) != true)) {
                    this.IdentityGUIDField = value;
                    this.RaisePropertyChanged("IdentityGUID");
                }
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

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GUIDValue", Namespace="http://Autodesk.RevitServer.Enterprise.DataContract.Model")]
    public struct GUIDValue : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid GuidField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Guid {
            get {
                return this.GuidField;
            }
            set {
                if ((this.GuidField.Equals(value) != true)) {
                    this.GuidField = value;
                    this.RaisePropertyChanged("Guid");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
