using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the sessionful channel to the application server from its host (valueA) and port
    /// (valueB); the endpoint is named after the contract without its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1)));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
