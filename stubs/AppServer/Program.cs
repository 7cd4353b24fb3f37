// Stand-in for the application server: hosts AppServer on net.tcp://localhost:PORT/ and prints a
// line for each call it serves. Mono's formatter passes no known types, so requests are taken as
// raw messages and each part is read and written with a serializer that knows object[].
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using Ledger.Bridge.ServiceReference;

namespace AppServerStandIn
{
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IRawService
    {
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message Handle(Message request);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class RawService : IRawService
    {
        private readonly AppServer server = new AppServer();

        public Message Handle(Message request)
        {
            string action = request.Headers.Action;
            string name = action.Substring(action.LastIndexOf('/') + 1);
            MethodInfo method = typeof(IBridgeService).GetMethod(name);
            ParameterInfo[] parts = method.GetParameters();
            object[] args = new object[parts.Length];
            XmlDictionaryReader reader = request.GetReaderAtBodyContents();
            string ns = reader.NamespaceURI;
            reader.ReadStartElement();
            ParameterInfo[] inParts = parts.Where(p => !p.IsOut).ToArray();
            foreach (ParameterInfo part in inParts)
            {
                reader.MoveToContent();
                if (reader.IsStartElement(part.Name, ns))
                    args[part.Position] = Serializer(part.ParameterType, part.Name, ns).ReadObject(reader);
            }
            Console.WriteLine(name + "(" + string.Join(", ", inParts.Select(p => Show(args[p.Position]))) + ")");

            string refusal = name != "ProgramLogin" && !server.LoggedIn ? "The session has not logged in" : null;
            object result = null;
            lock (AppServer.Providers)
            {
                try
                {
                    if (refusal == null)
                        result = method.Invoke(server, args);
                }
                catch (TargetInvocationException e) when (e.InnerException is FaultException)
                {
                    refusal = e.InnerException.Message;
                }
            }
            // The fault code is named here: Mono can't write the unnamed one of a plain FaultException.
            if (refusal != null)
                return Message.CreateMessage(request.Version, MessageFault.CreateFault(new FaultCode("Sender"), refusal), null);

            var body = new MemoryStream();
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(body))
            {
                writer.WriteStartElement(name + "Response", ns);
                if (method.ReturnType != typeof(void))
                    Serializer(method.ReturnType, name + "Result", ns).WriteObject(writer, result);
                foreach (ParameterInfo part in parts.Where(p => p.ParameterType.IsByRef))
                    Serializer(part.ParameterType, part.Name, ns).WriteObject(writer, args[part.Position]);
                writer.WriteEndElement();
            }
            XmlDictionaryReader bodyReader = XmlDictionaryReader.CreateTextReader(body.ToArray(), XmlDictionaryReaderQuotas.Max);
            return Message.CreateMessage(request.Version, action + "Response", bodyReader);
        }

        private static DataContractSerializer Serializer(Type type, string name, string ns)
        {
            return new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, ns, new[] { typeof(object[]) });
        }

        private static string Show(object value)
        {
            var items = value as object[];
            return items != null ? "{" + string.Join(", ", items.Select(Show)) + "}" : value == null ? "null" : value.ToString();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(RawService));
            host.AddServiceEndpoint(typeof(IRawService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/");
            host.Open();
            Console.WriteLine("Application server stand-in listening on port " + args[0]);
            Console.In.ReadToEnd();
            host.Close();
        }
    }
}
