// Stand-in for the FarEdgeLibrary type library that RGProject's interop names: only the type it uses.
namespace FarEdgeLibrary
{
	public interface XML
	{
	}
}
