// Stands in for UnityEngine.Ping and the legacy UnityEngine.Network/NetworkPlayer (this machine's address).
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
    // No host answers a ping here: done after a second, time -1 (failed).
    public sealed class Ping
    {
        readonly float start = Time.realtimeSinceStartup;

        public Ping(string address) { }
        public bool isDone => Time.realtimeSinceStartup - start >= 1f;
        public int time => -1;
        public void DestroyPing() { }
    }

    public static class Network
    {
        public static NetworkPlayer player => new NetworkPlayer();
    }

    public struct NetworkPlayer
    {
        static string address;

        // This machine's first IPv4 address outside loopback, or 127.0.0.1.
        public string ipAddress => address ??= NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? "127.0.0.1";
    }
}
