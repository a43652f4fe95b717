/*
 * Sample kinds with explicit values that are not contiguous.
 */
namespace RotorGeneBase.XmlParsing
{
    public enum E_SampleType
    {
        Empty = 0,
        Standard = 1,
        Sample = 2,
        PositiveControl = 5,
        NegativeControl = 6
    }
}
