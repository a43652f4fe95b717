/*
 * Holds one cycle block made of an optional repeat count and an ordered list of NormalCyclePoint
 * entries. Each entry is parsed from, and written to, its own NormalCyclePoint child by delegating
 * to that class.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    public class Cycle
    {
        public Cycle()
        {
            this.NormalCyclePoints = new List<NormalCyclePoint>();
        }

        ///<summary>
        /// Число повторений
        ///</summary>
        private Nullable<int> RepeatCountField = null;
        public Nullable<int> RepeatCount
        {
            get { return RepeatCountField; }
            set { RepeatCountField = value; }
        }

        private List<NormalCyclePoint> NormalCyclePointField;
        public List<NormalCyclePoint> NormalCyclePoints
        {
            get { return NormalCyclePointField; }
            // The setter is private and only the constructor uses it, so NormalCyclePoints is
            // never null and callers can only change its contents.
            private set { NormalCyclePointField = value; }
        }

        public void ReadXml(XContainer cycle)
        {
            if (cycle == null)
                return;

            this.RepeatCount = LinqSerilizationUtils.GetElementIntValue(cycle, "RepeatCount");

            // Points are added in the order the lookup returns them, and WriteXml writes them back
            // in list order.
            var normalCyclePoints = LinqSerilizationUtils.GetElementsByName(cycle, "NormalCyclePoint");
            foreach (var n in normalCyclePoints)
            {
                var normalCyclePoint = new NormalCyclePoint();
                normalCyclePoint.ReadXml(n);
                NormalCyclePoints.Add(normalCyclePoint);
            }
        }

        public void WriteXml(XContainer cycle)
        {
            if (cycle == null)
                return;

            cycle.Add(new XElement("RepeatCount", RepeatCount));

            foreach (var cyclePoint in NormalCyclePoints)
            {
                // Each point gets a bare element that is handed to NormalCyclePoint.WriteXml,
                // which adds the point's fields as children.
                var el = new XElement("NormalCyclePoint");
                cycle.Add(el);
                cyclePoint.WriteXml(el);
            }
        }
    }
}
