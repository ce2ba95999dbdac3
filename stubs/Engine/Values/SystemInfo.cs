// Stand-in for UnityEngine.SystemInfo: this machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // One "phone" per data folder: two games on this machine with their own GAME_DATA are two devices.
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + Application.persistentDataPath))).ToLowerInvariant();

        public static string operatingSystem => RuntimeInformation.OSDescription;
    }
}
