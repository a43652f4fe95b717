using System;

namespace CalculationLib
{
    public enum E_PointType
    {
        Undefined,
        /// <summary>A test sample.</summary>
        Unknown,
        Sample,
        Standard,
        NTC,
        Control
    }

    /// <summary>
    /// One tube or well of a run.
    /// </summary>
    [Serializable]
    public class PointInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// 1-based tube or well number.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// "B2" on a plate, "7" on a rotor.
        /// </summary>
        public string PositionName { get; set; }

        /// <summary>
        /// Colour string such as "#FF563412".
        /// </summary>
        public string Color { get; set; }

        public E_PointType PointType { get; set; }

        /// <summary>
        /// Null until results are filled in.
        /// </summary>
        public PointContext PointResults { get; set; }
    }
}
