using System;
using CalculationLib;

namespace DeviceDriverLib
{
    public static class DeviceDriverHelper
    {
        /// <summary>
        /// A copy of the point's description with new, empty results.
        /// </summary>
        public static PointInfo CopyPoint(PointInfo src)
        {
            return new PointInfo
            {
                Name = src.Name,
                Position = src.Position,
                PositionName = src.PositionName,
                Color = src.Color,
                PointType = src.PointType,
                PointResults = new PointContext()
            };
        }

        /// <summary>
        /// Copies one value, arrays as copies, when src has it; otherwise dst stays as it is.
        /// </summary>
        public static void CopyValue(ChannelContext src, ChannelContext dst, string valueName)
        {
            object value;
            if (src.Values.TryGetValue(valueName, out value))
            {
                var array = value as Array;
                dst.Values[valueName] = array != null ? array.Clone() : value;
            }
        }
    }
}
