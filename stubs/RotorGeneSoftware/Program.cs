// Stand-in for the Rotor-Gene software's program: the process the driver starts and watches.
// It stays open while the driver holds its standard input and ends when the driver lets it go
// (closes that input), as the real program ends when its user closes it. The automation classes
// beside it (Application, Automation) do the software's work.
namespace RotorGeneSoftware
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.In.ReadToEnd();
            return 0;
        }
    }
}
