/*
 * Declares the callback shapes for connection events: whole messages with a code and length,
 * partial message chunks with start offset and running progress, raw bytes, text, closing and a
 * general notice.
 */
namespace RedCorona.Net
{    
	public delegate void ConnectionReadMessage(ClientInfo ci, uint code, byte[] bytes, int len);
	public delegate void ConnectionReadPartialMessage(ClientInfo ci, uint code, byte[] bytes, int start, int read, int sofar, int totallength);
	public delegate void ConnectionReadBytes(ClientInfo ci, byte[] bytes, int len);
	public delegate void ConnectionRead(ClientInfo ci, string text);
	public delegate void ConnectionClosed(ClientInfo ci);
    public delegate void ConnectionNotify(ClientInfo ci);
}
