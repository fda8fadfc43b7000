namespace Telsavia.Tasks.SecurityService {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.Dalrafen.com/Security", ConfigurationName="SecurityService.SecuritySoap")]
    internal interface SecuritySoap {

        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/Security/DalrafenSignIn", ReplyAction="*")]
        DalrafenSignInResponse DalrafenSignIn(DalrafenSignInRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/Security/AuthenticateDalrafenUser", ReplyAction="*")]
        AuthenticateDalrafenUserResponse AuthenticateDalrafenUser(AuthenticateDalrafenUserRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/Security/ResetPassword", ReplyAction="*")]
        ResetPasswordResponse ResetPassword(ResetPasswordRequest request);
    }
}
