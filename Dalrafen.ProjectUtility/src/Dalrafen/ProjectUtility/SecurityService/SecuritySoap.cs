#pragma warning disable 1591

namespace Dalrafen.ProjectUtility.SecurityService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.Dalrafen.example/Security", ConfigurationName="SecurityService.SecuritySoap")]
    internal interface SecuritySoap {
        
        // CODEGEN: Generating message contract since the operation DalrafenSignIn is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.example/Security/DalrafenSignIn", ReplyAction="*")]
        DalrafenSignInResponse DalrafenSignIn(DalrafenSignInRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.example/Security/DalrafenSignIn", ReplyAction="*")]
        System.Threading.Tasks.Task<DalrafenSignInResponse> DalrafenSignInAsync(DalrafenSignInRequest request);
        
        // CODEGEN: Generating message contract since the operation AuthenticateDalrafenUser is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.example/Security/AuthenticateDalrafenUser", ReplyAction="*")]
        AuthenticateDalrafenUserResponse AuthenticateDalrafenUser(AuthenticateDalrafenUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.example/Security/AuthenticateDalrafenUser", ReplyAction="*")]
        System.Threading.Tasks.Task<AuthenticateDalrafenUserResponse> AuthenticateDalrafenUserAsync(AuthenticateDalrafenUserRequest request);
        
        // CODEGEN: Generating message contract since the operation ResetPassword is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.example/Security/ResetPassword", ReplyAction="*")]
        ResetPasswordResponse ResetPassword(ResetPasswordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.example/Security/ResetPassword", ReplyAction="*")]
        System.Threading.Tasks.Task<ResetPasswordResponse> ResetPasswordAsync(ResetPasswordRequest request);
    }
}

#pragma warning restore 1591
