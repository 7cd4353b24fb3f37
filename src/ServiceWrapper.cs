using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a net.tcp session channel of contract T to the application server at host and port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
