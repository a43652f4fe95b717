/*
 * Holds a run profile made of one SharedData block, a list of HoldCycle blocks and a list of Cycle
 * blocks. ReadXml builds a new SharedData and appends one HoldCycle or Cycle per matching child,
 * each parsed by its own class. WriteXml emits SharedData, then all hold cycles, then all cycles,
 * each into a fresh child element.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    public class Profile
    {
        private SharedData sharedData;
        private List<HoldCycle> holdCycles;
        private List<Cycle> cycles;

        public Profile()
        {
            Cycles = new List<Cycle>();
            HoldCycles = new List<HoldCycle>();
        }

        public SharedData SharedData
        {
            get { return sharedData; }
            set { sharedData = value; }
        }

        public List<HoldCycle> HoldCycles
        {
            get { return holdCycles; }
            // Both list setters are private and used only by the constructor, so HoldCycles and
            // Cycles are never null.
            private set { holdCycles = value; }
        }
        
        public List<Cycle> Cycles
        {
            get { return cycles; }
            private set { cycles = value; }
        }

        public void ReadXml(XContainer profile)
        {
            if (profile == null)
                return;

            // A new SharedData is created even if the lookup yields null. In that case
            // SharedData.ReadXml returns at once and its fields stay null.
            this.SharedData = new SharedData();
            this.SharedData.ReadXml(LinqSerilizationUtils.GetElementByName(profile, "SharedData"));

            var holdCycles = LinqSerilizationUtils.GetElementsByName(profile, "HoldCycle");
            foreach (var h in holdCycles)
            {
                var holdCycle = new HoldCycle();
                holdCycle.ReadXml(h);
                HoldCycles.Add(holdCycle);
            }

            var cycles = LinqSerilizationUtils.GetElementsByName(profile, "Cycle");

            foreach (var c in cycles)
            {
                var cycle = new Cycle();
                cycle.ReadXml(c);
                Cycles.Add(cycle);
            }
        }

        public void WriteXml(XContainer profile)
        {
            if (profile == null)
                return;

            var sharedData = new XElement("SharedData");
            profile.Add(sharedData);
            // SharedData must be set before writing, which ReadXml always does for a non-null
            // profile.
            this.SharedData.WriteXml(sharedData);

            foreach (var holdCycle in HoldCycles)
            {
                var el = new XElement("HoldCycle");
                profile.Add(el);
                holdCycle.WriteXml(el);
            }

            foreach (Cycle cycle in Cycles)
            {
                var el = new XElement("Cycle");
                profile.Add(el);
                cycle.WriteXml(el);
            }
        }
    }
}
