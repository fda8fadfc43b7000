namespace Telsavia.Tasks.HostService {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.Dalrafen.com/Hosts", ConfigurationName="HostService.HostsSoap")]
    internal interface HostsSoap {

        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/Hosts/GetAllServerDetails", ReplyAction="*")]
        GetAllServerDetailsResponse GetAllServerDetails(GetAllServerDetailsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/Hosts/RegisterServer", ReplyAction="*")]
        RegisterServerResponse RegisterServer(RegisterServerRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/Hosts/ResignServer", ReplyAction="*")]
        ResignServerResponse ResignServer(ResignServerRequest request);
    }
}
