// Stand-in for the VBA type library that RGProject's interop names: only the type it uses.
namespace VBA
{
	public enum VbMsgBoxStyle
	{
		vbOKOnly = 0
	}
}
