/*
 * Declares encryption and message framing options, plus a bool-returning callback given a server
 * and new client.
 */
using Utilities;
using System.Net.Sockets;



namespace RedCorona.Net
{
	public enum EncryptionType { None, ServerKey, ServerRSAClientKey };
	public enum MessageType { Unmessaged, EndMarker, Length, CodeAndLength };	

	public delegate bool ClientEvent(Server serv, ClientInfo new_client);	
}
