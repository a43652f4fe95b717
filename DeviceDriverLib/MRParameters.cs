using System;

namespace DeviceDriverLib
{
    /// <summary>
    /// Handed to the curve processing beside LMProcessor.ProcessingParams; no member of it is read.
    /// </summary>
    [Serializable]
    public class MRParameters
    {
    }
}
