/*
 * Bundles a TcpClient with its NetworkStream so they pass as one argument.
 */
using System.Net.Sockets;

namespace InfoDispConnector
{
    class SockReceiveTaskArg
    {
        public TcpClient tc;
        public NetworkStream ns;
    }
}
