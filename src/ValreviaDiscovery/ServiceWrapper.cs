using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the remote service at net.tcp://host:port/. The contract
    /// is sessionful, hence net.tcp.
    /// The factory is released when its channel closes or is aborted.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            Channel = factory.CreateChannel();
            ((ICommunicationObject)Channel).Closed += (sender, e) => factory.Abort();
        }

        /// <summary>
        /// The factory's proxy; it also implements IClientChannel.
        /// </summary>
        public T Channel { get; private set; }
    }
}
