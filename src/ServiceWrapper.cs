using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens a WCF channel of T to the Kactus application server at net.tcp://{host}:{port}/{T's name without its leading I}.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            // IKBeGencpWCF gives the path /KBeGencpWCF; the first character is dropped even when
            // it is not I.
            string address = "net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
            Channel = factory.CreateChannel();
        }
    }
}
