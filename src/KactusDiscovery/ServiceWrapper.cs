using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to net.tcp://{server}:{port}/{T's name}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string port)
        {
            var address = new EndpointAddress("net.tcp://" + server + ":" + port + "/" + typeof(T).Name);
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            ObjectArrayKnownType.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Gives each operation's serializer object[] as a known type, as the contract's
    /// ServiceKnownType attributes declare; Mono ignores them on synchronous operations.
    /// Client and server endpoints both need it.
    /// </summary>
    public class ObjectArrayKnownType : DataContractSerializerOperationBehavior
    {
        public ObjectArrayKnownType(OperationDescription operation) : base(operation) { }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new ObjectArrayKnownType(operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            var types = new List<Type>(knownTypes ?? new Type[0]) { typeof(object[]) };
            return base.CreateSerializer(type, name, ns, types);
        }
    }
}
