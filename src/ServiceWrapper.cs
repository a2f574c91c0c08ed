using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the sessionful channel to the application server from its host and port;
    /// the endpoint is named after the contract without its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1)));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
