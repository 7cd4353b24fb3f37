using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a net.tcp session channel of contract T to the application server at valueA (host)
    /// and valueB (port).
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
