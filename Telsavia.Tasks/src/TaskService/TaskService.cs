namespace Telsavia.Tasks.TaskService {
    using System.Xml.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.Dalrafen.com/TaskService")]
    public enum TaskErrorType {
        
        Revit,
        
        System,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.Dalrafen.com/TaskService")]
    public enum FileUploadDestination {
        
        Artifacts,
        
        Backups,
    }
}
