/*
 * Builds a description of this computer: its names, first IPv4 address, OS description, processor
 * count, the current time and a fingerprint. Only the fingerprint comes from the hashed machine
 * id; the other values are read directly on each call.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;

namespace LORVODOR.FileManager.BL.Services
{
    public class MachineFingerprintService
    {
        /// <summary>
        /// The fingerprint is a SHA-256 of the machine's own id: the board UUID from WMI on Windows,
        /// /etc/machine-id elsewhere, the machine name where neither is there.
        /// </summary>
        public MachineInfo GetMachineInfo()
        {
            var machineId = OperatingSystem.IsWindows() ? GetWindowsMachineId() :
                File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : null;
            // A null id, from a WMI query with no result or a missing machine-id file, falls back
            // to the machine name; the 32-byte hash becomes 64 uppercase hex characters, and the
            // same id always gives the same fingerprint.
            var fingerprint = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(machineId ?? Environment.MachineName)));

            // DateTime.Now is local time, taken at the moment of the call.
            return new MachineInfo(Environment.MachineName, Dns.GetHostName(), GetIpAddress(),
                RuntimeInformation.OSDescription, Environment.ProcessorCount, DateTime.Now, fingerprint);
        }

        [SupportedOSPlatform("windows")]
        private static string GetWindowsMachineId()
        {
            using var searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct");
            // Takes the UUID of the first result, or null when the query returns none.
            return searcher.Get().Cast<ManagementObject>().Select(o => o["UUID"]?.ToString()).FirstOrDefault();
        }

        private static string GetIpAddress()
        {
            // Scans every interface, including interfaces that are down, in the order they are
            // listed, and takes the first IPv4 address that is not loopback; it gives null when
            // there is none, for example on a machine with only IPv6.
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))
                ?.ToString();
        }
    }
}
