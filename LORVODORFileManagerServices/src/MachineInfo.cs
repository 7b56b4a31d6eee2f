/*
 * Immutable machine details set through a primary constructor; ActivateDevice sends its name, host
 * name, IP address, platform and fingerprint to the license server.
 */
using System;

public class MachineInfo(string name, string hostName, string ipAddress, string platform, int cpuCores, DateTime lastCheckOut, string fingerprint)
{
    public string Name { get; } = name;
    public string HostName { get; } = hostName;
    public string IpAddress { get; } = ipAddress;
    public string Platform { get; } = platform;
    public int CpuCores { get; } = cpuCores;
    public DateTime LastCheckOut { get; } = lastCheckOut;
    public string Fingerprint { get; } = fingerprint;
}
