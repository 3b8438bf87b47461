// Replaces the Windows service control manager off Windows: services are files
// <name>.service (DisplayName, Command, User, Description lines) in the folder named by the
// environment variable PRIVOBEX_SERVICES_DIR (default ~/.local/share/Privobex/services).
// Nothing is started; each change is reported on standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Privobex.WindowsServices
{
    internal static class ServiceManagerStandIn
    {
        private static string Folder => AH.CoalesceStr(
            Environment.GetEnvironmentVariable("PRIVOBEX_SERVICES_DIR"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Privobex", "services")
        );

        public static bool Exists(string name) => File.Exists(GetPath(name));

        public static void Create(string name, string displayName, string command, string userName)
        {
            if (Exists(name))
                throw new InvalidOperationException("The service " + name + " already exists.");

            Directory.CreateDirectory(Folder);
            Write(name, new Dictionary<string, string>
            {
                ["DisplayName"] = displayName,
                ["Command"] = command,
                ["User"] = AH.CoalesceStr(userName, "LocalSystem"),
                ["Description"] = string.Empty
            });
            Console.WriteLine("[service manager stand-in] created service {0} ({1}): {2}", name, displayName, GetPath(name));
        }

        public static void SetDescription(string name, string description)
        {
            var values = Read(name);
            values["Description"] = description ?? string.Empty;
            Write(name, values);
            Console.WriteLine("[service manager stand-in] set description of {0}", name);
        }

        public static void Delete(string name)
        {
            if (!Exists(name))
                throw new InvalidOperationException("The service " + name + " does not exist.");

            File.Delete(GetPath(name));
            Console.WriteLine("[service manager stand-in] deleted service {0}", name);
        }

        private static string GetPath(string name) => Path.Combine(Folder, name + ".service");

        private static Dictionary<string, string> Read(string name)
        {
            return File.ReadAllLines(GetPath(name))
                .Select(l => l.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => p[1]);
        }

        private static void Write(string name, Dictionary<string, string> values)
        {
            File.WriteAllLines(GetPath(name), values.Select(p => p.Key + "=" + (p.Value ?? string.Empty).Replace('\n', ' ')));
        }
    }
}
