using System;
using System.ServiceModel;

namespace AdministratorConsole.Core.DataAccess.LocalAdministratorWebServices
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LocalAdministratorWebServices.RevitServicesSoap")]
    public interface RevitServicesSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetServerDetails2013", ReplyAction="*")]
        GetServerDetails2013Response GetServerDetails2013(GetServerDetails2013Request request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/PingServer", ReplyAction="*")]
        PingServerResponse PingServer(PingServerRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IsCachingServer", ReplyAction="*")]
        IsCachingServerResponse IsCachingServer(IsCachingServerRequest request);
    }
}
