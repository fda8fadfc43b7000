/*
 * Fetches a model's project through one SOAP operation. The client packs a header and a model
 * identifier into a wrapped request, sends it over a channel built from the binding and address
 * passed to its constructor, and returns only the response's string result. The header travels as
 * a SOAP header, and the identifier as the body's only member.
 */
namespace Telsavia.Tasks.TaskService {
    using System.ServiceModel;
    using System.Xml.Serialization;

    // Header, operation and client of CentralServerWebServices' TaskService.asmx that the service calls.
    [XmlType(Namespace="http://www.Dalrafen.com/TaskService")]
    public class DalrafenServiceHeader {
        public string UserName { get; set; }
        public string Token { get; set; }
        public string MachineName { get; set; }
    }

    [ServiceContract(Namespace="http://www.Dalrafen.com/TaskService", ConfigurationName="TaskService.TaskServiceSoap")]
    internal interface TaskServiceSoap {
        /// <summary>
        /// A ReplyAction of "*" lets any reply action match this operation.
        /// </summary>
        [OperationContract(Action="http://www.Dalrafen.com/TaskService/GetModelProject", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        GetModelProjectResponse GetModelProject(GetModelProjectRequest request);
    }

    [MessageContract(WrapperName="GetModelProject", WrapperNamespace="http://www.Dalrafen.com/TaskService", IsWrapped=true)]
    internal class GetModelProjectRequest {
        /// <summary>
        /// Sent as a SOAP header, so it stays out of the wrapped body.
        /// </summary>
        [MessageHeader(Namespace="http://www.Dalrafen.com/TaskService")] public DalrafenServiceHeader DalrafenServiceHeader;
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/TaskService", Order=0)] public string modelIdentifier;
    }

    [MessageContract(WrapperName="GetModelProjectResponse", WrapperNamespace="http://www.Dalrafen.com/TaskService", IsWrapped=true)]
    internal class GetModelProjectResponse {
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/TaskService", Order=0)] public string GetModelProjectResult;
    }

    internal class TaskServiceSoapClient : ClientBase<TaskServiceSoap> {
        /// <summary>
        /// The endpoint comes only from these arguments.
        /// </summary>
        public TaskServiceSoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        public string GetModelProject(DalrafenServiceHeader header, string modelIdentifier) {
            // Unwraps the response so callers never handle the message contracts.
            return Channel.GetModelProject(new GetModelProjectRequest { DalrafenServiceHeader = header, modelIdentifier = modelIdentifier }).GetModelProjectResult;
        }
    }
}
