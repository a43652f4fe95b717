// Stand-in for the Scripting runtime type library that RGProject's interop names: only the type it uses.
namespace Scripting
{
	public interface Dictionary
	{
	}
}
