// Stand-in for the program of Bio-Rad's CFX Manager software (BioRadCFXManager.exe), which the CFX96
// driver (001) starts with a run's data file so that the user can look at the run, and waits for.
// No user is here: it opens the data file (the stand-in's plain XML, see stubs/BioRad/Data.cs), says
// what it holds and exits, leaving the file as it was.
using System;
using System.Linq;
using System.Xml.Linq;

namespace BioRadCFXManager
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: BioRadCFXManager <data file>");
                return 1;
            }
            XElement data = XDocument.Load(args[0]).Root;
            Console.WriteLine("BioRadCFXManager: {0}: {1} plate reads", args[0], data.Elements("PlateRead").Count());
            return 0;
        }
    }
}
