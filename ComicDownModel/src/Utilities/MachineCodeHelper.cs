using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// Short codes that tell machines apart, for the usage log's user key.
    /// </summary>
    public static class MachineCodeHelper
    {
        public static string GetCpuCode()
        {
            // Set on Windows; elsewhere the first "model name" line of /proc/cpuinfo is used. The
            // processor count is part of the hashed text.
            string cpu = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            if (string.IsNullOrEmpty(cpu) && File.Exists("/proc/cpuinfo"))
                cpu = File.ReadAllLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"));
            return Hash(cpu + Environment.ProcessorCount);
        }

        public static string GetHardiskCode()
        {
            // Reads no disk: uses /etc/machine-id when present, else the machine name.
            string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            return Hash(id);
        }

        static string Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                // The first four bytes of the MD5, as eight upper-case hex digits with the dashes
                // removed.
                return BitConverter.ToString(hash, 0, 4).Replace("-", "");
            }
        }
    }
}
