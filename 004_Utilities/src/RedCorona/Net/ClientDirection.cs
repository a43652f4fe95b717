/*
 * Lists five direction values for a client, the last being Both.
 */
using System.Net.Sockets;

namespace RedCorona.Net
{
    public enum ClientDirection { In, Out, Left, Right, Both};
}
