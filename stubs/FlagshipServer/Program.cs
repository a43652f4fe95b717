// Stand-in for the flagship server program of Bio-Rad's CFX Manager software (the process that the
// CFX96 loader, 002, starts through the StartFlagshipServerCommand setting). The real program
// enumerates the instruments on USB; there is no instrument here, so it enumerates none. It only
// lives until the loader asks it to stop: a "shutdown" file in the instrument directory (its first
// argument), or the end of the process that started it.
using System;
using System.IO;
using System.Threading;

namespace FlagshipServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FlagshipServer <instrument directory> <enumeration folder> <file> <emulation> <shared> <doNotStopUsb>");
                return 1;
            }
            string shutdown = Path.Combine(args[0], "shutdown");
            int parent = ParentId();
            while (!File.Exists(shutdown) && ParentId() == parent)
            {
                Thread.Sleep(100);
            }
            return 0;
        }

        // The parent's id, read where /proc exists; 0 elsewhere, so only the shutdown file ends the server.
        private static int ParentId()
        {
            try
            {
                string stat = File.ReadAllText("/proc/self/stat");
                return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
