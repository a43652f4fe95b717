// Stand-in for the RedCorona.Net socket library (outside software, not on NuGet): only the two
// classes that 004's socket delegates and CommandHandler name, used there as types alone.
namespace RedCorona.Net
{
    /// <summary>
    /// One connected client of a Server.
    /// </summary>
    public class ClientInfo
    {
    }

    /// <summary>
    /// The listening socket that accepts ClientInfo connections.
    /// </summary>
    public class Server
    {
    }
}
