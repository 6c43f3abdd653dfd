using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the application server at host (a name or address) and TCP port. The
    /// channel is neither opened nor closed here; the first call opens it and the caller closes it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(String host, String port)
        {
            // The contract requires a session, so the binding must be a sessionful one. Data packets
            // travel whole, so the message and its reader quotas have no practical limit.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
