namespace CentralServerWebServices.LocalService2019
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local", ConfigurationName="LocalService2019.LocalService")]
    public interface LocalService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsService" +
            "Alive", ReplyAction="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsServiceAl" +
            "iveResponse")]
        bool IsServiceAlive();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsService" +
            "Alive", ReplyAction="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsServiceAl" +
            "iveResponse")]
        System.Threading.Tasks.Task<bool> IsServiceAliveAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/GetLoca" +
            "lServerVersion", ReplyAction="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/GetLocal" +
            "ServerVersionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(LocalFault), Action="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/GetLoca" +
            "lServerVersionLocalFaultFault", Name="LocalFault", Namespace="http://Autodesk.RevitServer.Enterprise.DataContract.Local")]
        ServerVersion GetLocalServerVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/GetLoca" +
            "lServerVersion", ReplyAction="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/GetLocal" +
            "ServerVersionResponse")]
        System.Threading.Tasks.Task<ServerVersion> GetLocalServerVersionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsAccele" +
            "ratorNode", ReplyAction="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsAccelera" +
            "torNodeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(MissingRoleEnvironmentVariableFault), Action="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsAccele" +
            "ratorNodeMissingRoleEnvironmentVariableFaultFault", Name="MissingRoleEnvironmentVariableFault", Namespace="http://Autodesk.RevitServer.Enterprise.DataContract.System")]
        [System.ServiceModel.FaultContractAttribute(typeof(LocalFault), Action="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsAccele" +
            "ratorNodeLocalFaultFault", Name="LocalFault", Namespace="http://Autodesk.RevitServer.Enterprise.DataContract.Local")]
        bool IsAcceleratorNode();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsAccele" +
            "ratorNode", ReplyAction="http://Autodesk.RevitServer.Enterprise.Services.Protected.Local/LocalService/IsAccelera" +
            "torNodeResponse")]
        System.Threading.Tasks.Task<bool> IsAcceleratorNodeAsync();
    }

}
