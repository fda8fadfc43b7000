/*
 * Wraps a SOAP sign-in service in a WCF client. Each operation has an explicit interface
 * implementation that hands a message-contract request to the channel, plus a public method that
 * builds that request from plain strings and returns the single string result. The message
 * contract classes below fix the wrapper element names, the namespace and the element order the
 * service expects. Renaming a field or changing an Order value therefore changes the wire format.
 * The client keeps no state beyond the binding and endpoint address it is built with.
 */
namespace Dalrafen.ProjectUtility.SecurityService
{
    using System.ServiceModel;

    /// <summary>Client of CentralServerWebServices/Security.asmx.</summary>
    internal class SecuritySoapClient : ClientBase<SecuritySoap>, SecuritySoap
    {
        /// <summary>
        /// The caller supplies both the binding and the address, so this constructor needs no
        /// endpoint from a configuration file.
        /// </summary>
        public SecuritySoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        DalrafenSignInResponse SecuritySoap.DalrafenSignIn(DalrafenSignInRequest request)
        {
            return Channel.DalrafenSignIn(request);
        }

        System.Threading.Tasks.Task<DalrafenSignInResponse> SecuritySoap.DalrafenSignInAsync(DalrafenSignInRequest request)
        {
            return Channel.DalrafenSignInAsync(request);
        }

        /// <summary>
        /// Runs synchronously on the calling thread; a communication failure is thrown by the
        /// channel call, not returned as a result.
        /// </summary>
        public string DalrafenSignIn(string userId, string password, string machineName)
        {
            var inValue = new DalrafenSignInRequest { userId = userId, password = password, machineName = machineName };
            // The cast to the interface selects the explicit implementation above, since this
            // public method of the same name takes strings instead.
            return ((SecuritySoap)this).DalrafenSignIn(inValue).DalrafenSignInResult;
        }

        AuthenticateDalrafenUserResponse SecuritySoap.AuthenticateDalrafenUser(AuthenticateDalrafenUserRequest request)
        {
            return Channel.AuthenticateDalrafenUser(request);
        }

        System.Threading.Tasks.Task<AuthenticateDalrafenUserResponse> SecuritySoap.AuthenticateDalrafenUserAsync(AuthenticateDalrafenUserRequest request)
        {
            return Channel.AuthenticateDalrafenUserAsync(request);
        }

        /// <summary>
        /// Follows the same pattern as DalrafenSignIn, but with only a user id and password.
        /// </summary>
        public string AuthenticateDalrafenUser(string userId, string password)
        {
            var inValue = new AuthenticateDalrafenUserRequest { userId = userId, password = password };
            return ((SecuritySoap)this).AuthenticateDalrafenUser(inValue).AuthenticateDalrafenUserResult;
        }

        ResetPasswordResponse SecuritySoap.ResetPassword(ResetPasswordRequest request)
        {
            return Channel.ResetPassword(request);
        }

        System.Threading.Tasks.Task<ResetPasswordResponse> SecuritySoap.ResetPasswordAsync(ResetPasswordRequest request)
        {
            return Channel.ResetPasswordAsync(request);
        }

        public string ResetPassword(string userId)
        {
            // Sends just the user id and returns the service's string reply unchanged.
            return ((SecuritySoap)this).ResetPassword(new ResetPasswordRequest { userId = userId }).ResetPasswordResult;
        }
    }

    public static class Message
    {
        /// <summary>
        /// This namespace is shared by every wrapper and body member below, and it must match the
        /// service's own namespace or the body elements will not bind.
        /// </summary>
        public const string Ns = "http://www.Dalrafen.example/Security";
    }

    // The SOAP message contracts of Security.asmx (CentralServerWebServices).
    [MessageContract(WrapperName = "DalrafenSignIn", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class DalrafenSignInRequest
    {
        /// <summary>
        /// Order fixes the element sequence on the wire: userId, then password, then machineName.
        /// </summary>
        [MessageBodyMember(Namespace = Message.Ns, Order = 0)]
        public string userId;
        [MessageBodyMember(Namespace = Message.Ns, Order = 1)]
        public string password;
        [MessageBodyMember(Namespace = Message.Ns, Order = 2)]
        public string machineName;
    }

    [MessageContract(WrapperName = "DalrafenSignInResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class DalrafenSignInResponse
    {
        [MessageBodyMember(Namespace = Message.Ns, Order = 0)]
        public string DalrafenSignInResult;
    }

    [MessageContract(WrapperName = "AuthenticateDalrafenUser", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class AuthenticateDalrafenUserRequest
    {
        [MessageBodyMember(Namespace = Message.Ns, Order = 0)]
        public string userId;
        [MessageBodyMember(Namespace = Message.Ns, Order = 1)]
        public string password;
    }

    [MessageContract(WrapperName = "AuthenticateDalrafenUserResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class AuthenticateDalrafenUserResponse
    {
        [MessageBodyMember(Namespace = Message.Ns, Order = 0)]
        public string AuthenticateDalrafenUserResult;
    }

    [MessageContract(WrapperName = "ResetPassword", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class ResetPasswordRequest
    {
        [MessageBodyMember(Namespace = Message.Ns, Order = 0)]
        public string userId;
    }

    [MessageContract(WrapperName = "ResetPasswordResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class ResetPasswordResponse
    {
        [MessageBodyMember(Namespace = Message.Ns, Order = 0)]
        public string ResetPasswordResult;
    }
}
