/*
 * Declares the wrapped message contracts of the security service's sign-in, authentication and
 * password-reset calls, and a WCF client that sends only the sign-in. None of these requests
 * carries the DalrafenServiceHeader; the credentials travel as body elements. The client builds
 * the request from its arguments and returns the single string that the response wraps.
 */
namespace Telsavia.Tasks.SecurityService {
    using System.ServiceModel;

    // Message contracts and client of CentralServerWebServices' Security.asmx.
    [MessageContract(WrapperName="DalrafenSignIn", WrapperNamespace="http://www.Dalrafen.com/Security", IsWrapped=true)]
    internal class DalrafenSignInRequest {
        /// <summary>
        /// Order fixes the element sequence in the DalrafenSignIn body: userId, then password, then
        /// machineName.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/Security", Order=0)] public string userId;
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/Security", Order=1)] public string password;
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/Security", Order=2)] public string machineName;
    }

    [MessageContract(WrapperName="DalrafenSignInResponse", WrapperNamespace="http://www.Dalrafen.com/Security", IsWrapped=true)]
    internal class DalrafenSignInResponse {
        /// <summary>
        /// The sign-in result comes back as one string, which the client returns without reading
        /// it.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/Security", Order=0)] public string DalrafenSignInResult;
    }

    [MessageContract(WrapperName="AuthenticateDalrafenUser", WrapperNamespace="http://www.Dalrafen.com/Security", IsWrapped=true)]
    internal class AuthenticateDalrafenUserRequest {
        /// <summary>
        /// Same body as sign-in, without the machine name.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/Security", Order=0)] public string userId;
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/Security", Order=1)] public string password;
    }

    [MessageContract(WrapperName="AuthenticateDalrafenUserResponse", WrapperNamespace="http://www.Dalrafen.com/Security", IsWrapped=true)]
    internal class AuthenticateDalrafenUserResponse {
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/Security", Order=0)] public string AuthenticateDalrafenUserResult;
    }

    [MessageContract(WrapperName="ResetPassword", WrapperNamespace="http://www.Dalrafen.com/Security", IsWrapped=true)]
    internal class ResetPasswordRequest {
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/Security", Order=0)] public string userId;
    }

    [MessageContract(WrapperName="ResetPasswordResponse", WrapperNamespace="http://www.Dalrafen.com/Security", IsWrapped=true)]
    internal class ResetPasswordResponse {
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/Security", Order=0)] public string ResetPasswordResult;
    }

    /// <summary>
    /// The binding and endpoint address are the caller's; the client adds none of its own.
    /// </summary>
    internal class SecuritySoapClient : ClientBase<SecuritySoap> {
        public SecuritySoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        public string DalrafenSignIn(string userId, string password, string machineName) {
            // A SOAP fault from the service surfaces as an exception from the channel call, not as
            // a null result.
            return Channel.DalrafenSignIn(new DalrafenSignInRequest { userId = userId, password = password, machineName = machineName }).DalrafenSignInResult;
        }
    }
}
