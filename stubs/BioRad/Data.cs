// Stand-in for Bio-Rad's CFX Manager software: its data model and files (protocol, plate setup,
// experimental data, the run folder and its plate reads), with only the members that the CFX96
// loader (002) calls. Written from those callers; plain, for emulation only.
//
// Every file is plain XML, written by XmlSerializer from the classes below:
//   protocol:    <Protocol2 Volume="25" LidTemperature="105" Cycles="30">
//                  <Step Temperature="95" Hold="10" /> <Step Temperature="60" Hold="30" PlateRead="true" />
//                </Protocol2>            (the steps run in order, Cycles times; Hold in seconds)
//   plate setup: <PlateSetup2 Rows="8" Columns="12">
//                  <Experiment Name="..."> <Fluor Name="FAM" Id="1" /> ... <Well ...> ... </Experiment>
//                </PlateSetup2>
//   data file (.pcrd): <ExperimentalData2> <Protocol .../> <PlateSetup .../> <PlateRead Cycle="1" Step="2">
//                  <Reading Well="0" Fluor="FAM" Value="..." /> ... </PlateRead> ... </ExperimentalData2>
//   run folder:  Protocol.xml, PlateSetup.xml and one PlateRead-NNNN.xml per plate read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BioRad.Common;
using BioRad.Persistence;
using BioRad.PCR.Data.ExperimentalData2;
using BioRad.PCR.Data.PlateSetups;

namespace BioRad.Persistence
{
    public class PersistableHeader
    {
        public string FullyQualifiedName { get; set; }
    }

    public interface IPersistable
    {
        PersistableHeader Header { get; }
    }

    public static class PersistenceUtility
    {
        public static string MJTADFileExtension = "tad", EDOFileExtension = "opd", EDO2FileExtension = "pcrd", MyiQEDOFileExtension = "odm";

        public static object PersistableDataStoreRead(string fileName, Type type)
        {
            object data;
            using (FileStream stream = File.OpenRead(fileName))
                data = new XmlSerializer(type).Deserialize(stream);
            IPersistable persistable = data as IPersistable;
            if (persistable != null)
                persistable.Header.FullyQualifiedName = Path.GetFullPath(fileName);
            return data;
        }

        /// <summary>Writes the file whole, so a reader never sees half of it.</summary>
        internal static void PersistableDataStoreWrite(string fileName, object data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            string part = fileName + ".part";
            using (FileStream stream = File.Create(part))
                new XmlSerializer(data.GetType()).Serialize(stream, data);
            if (File.Exists(fileName))
                File.Delete(fileName);
            File.Move(part, fileName);
        }

        internal static T Copy<T>(T data)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, data);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}

namespace BioRad.PCR.Data.PlateSetups
{
    public static class PlateSetupConventions
    {
        public enum ExperimentTypes { Quantitation }
        public enum SampleType { Unknown, Standard, QuantitationStandard, NTC, NoTemplateControl }
    }

    public interface IPlateSetup { }

    public class Fluorophor
    {
        [XmlAttribute("Name")] public string FluorName { get; set; }
        [XmlAttribute("Id")] public int FluorId { get; set; }
    }

    public class WellSample
    {
        [XmlAttribute] public string SampleId { get; set; }
        [XmlAttribute] public int PlateIndex { get; set; }
        [XmlAttribute("Type")] public PlateSetupConventions.SampleType WellSampleType { get; set; }
        [XmlAttribute("Fluor")] public string FluorName { get; set; }
    }

    public class Well
    {
        [XmlAttribute("Name")] public string WellName { get; set; }
        [XmlAttribute] public int OldWellIndex { get; set; }
        [XmlAttribute] public int PlateIndex { get; set; }
        [XmlElement("Sample")] public List<WellSample> Samples { get; } = new List<WellSample>();

        public void AddWellSample(WellSample sample) { Samples.Add(sample); }
    }

    public class Experiment
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public int Number { get; set; }
        [XmlAttribute] public PlateSetupConventions.ExperimentTypes ExperimentType { get; set; }
        [XmlElement("Fluor")] public List<Fluorophor> Fluors { get; } = new List<Fluorophor>();
        [XmlElement("Well")] public List<Well> Wells { get; } = new List<Well>();

        public void AddWell(Well well) { Wells.Add(well); }

        public void RemoveWells(Well[] wells)
        {
            foreach (Well well in wells)
                Wells.Remove(well);
        }
    }

    public class PlateGeometry
    {
        internal PlateGeometry(int wellCount) { WellCount = wellCount; }

        public int WellCount { get; private set; }
    }

    public class PlateSetup2 : IPlateSetup, IPersistable
    {
        [XmlIgnore] public PersistableHeader Header { get; } = new PersistableHeader();
        [XmlAttribute] public int Rows { get; set; }
        [XmlAttribute] public int Columns { get; set; }
        [XmlElement("Experiment")] public List<Experiment> Experiments { get; } = new List<Experiment>();
        [XmlIgnore] public PlateGeometry Geometry { get { return new PlateGeometry(Rows * Columns); } }

        public object Clone()
        {
            PlateSetup2 copy = PersistenceUtility.Copy(this);
            copy.Header.FullyQualifiedName = Header.FullyQualifiedName;
            return copy;
        }

        public Well CreateWell(int oldWellIndex, int plateIndex)
        {
            return new Well { OldWellIndex = oldWellIndex, PlateIndex = plateIndex };
        }

        public WellSample CreateWellSample(int number, Fluorophor fluor, int oldWellIndex, int plateIndex, PlateSetupConventions.SampleType type)
        {
            return new WellSample { PlateIndex = plateIndex, WellSampleType = type, FluorName = fluor.FluorName };
        }

        internal IEnumerable<Fluorophor> AllFluors()
        {
            return Experiments.SelectMany(e => e.Fluors).GroupBy(f => f.FluorName).Select(g => g.First());
        }
    }
}

namespace BioRad.PCR.Data.ExperimentalDataNS
{
    public static class ExperimentalDataConventions
    {
        public enum PCRExperimentType { QPCRHybOp }
        public enum PCRBaseLineMode { Default }
    }

    public class ExperimentalData : IPersistable
    {
        [XmlIgnore] public PersistableHeader Header { get; } = new PersistableHeader();

        /// <summary>Data files of older versions are not read by the stand-in, so nothing needs mapping.</summary>
        public void CompleteMappingFromLegacyVersion() { }
    }
}

namespace BioRad.PCR.Data.ExperimentalData2
{
    public class ProtocolStep
    {
        [XmlAttribute] public double Temperature { get; set; }
        [XmlAttribute] public double Hold { get; set; }
        [XmlAttribute] public bool PlateRead { get; set; }
    }

    public class Protocol2
    {
        [XmlAttribute] public double Volume { get; set; }
        [XmlAttribute] public double LidTemperature { get; set; }
        [XmlAttribute] public int Cycles { get; set; } = 1;
        [XmlElement("Step")] public List<ProtocolStep> Steps { get; } = new List<ProtocolStep>();
        [XmlIgnore] public bool IsRealTime { get { return Steps.Any(s => s.PlateRead); } }
    }

    public class Reading
    {
        [XmlAttribute] public int Well { get; set; }
        [XmlAttribute] public string Fluor { get; set; }
        [XmlAttribute] public double Value { get; set; }
    }

    /// <summary>One plate read: every well's fluorescence in every fluor, at one step of one cycle.</summary>
    public class PlateRead
    {
        [XmlAttribute] public int Cycle { get; set; }
        /// <summary>The protocol step, counted from 1.</summary>
        [XmlAttribute] public int Step { get; set; }
        [XmlElement("Reading")] public List<Reading> Readings { get; } = new List<Reading>();
    }

    public class ExperimentalData2 : BioRad.PCR.Data.ExperimentalDataNS.ExperimentalData
    {
        public Protocol2 Protocol { get; set; }
        public PlateSetup2 PlateSetup { get; set; }
        [XmlElement("PlateRead")] public List<PlateRead> PlateReads { get; } = new List<PlateRead>();
    }
}

namespace BioRad.PCR.Glob
{
    /// <summary>Gathers a run folder (the instrument's run-in-progress folder) into experimental data.</summary>
    public static class Glob
    {
        public enum RIPFolderInstrumentType { RealTime, TOne }

        public class PartialGlobDifference { }

        internal const string ProtocolFile = "Protocol.xml", PlateSetupFile = "PlateSetup.xml", PlateReadPrefix = "PlateRead-";

        /// <summary>Adds to <paramref name="data"/> what the folder holds and the data lacks.</summary>
        public static Results GlobRIPFolderPartial(string folder, RIPFolderInstrumentType type, ref ExperimentalData2 data, out PartialGlobDifference difference)
        {
            difference = new PartialGlobDifference();
            if (!Directory.Exists(folder) || !File.Exists(Path.Combine(folder, ProtocolFile)))
                return new Results(ResultCode.Failed, "No run in folder " + folder);
            lock (data)
            {
                if (data.Protocol == null)
                    data.Protocol = (Protocol2)PersistenceUtility.PersistableDataStoreRead(Path.Combine(folder, ProtocolFile), typeof(Protocol2));
                if (data.PlateSetup == null && File.Exists(Path.Combine(folder, PlateSetupFile)))
                    data.PlateSetup = (PlateSetup2)PersistenceUtility.PersistableDataStoreRead(Path.Combine(folder, PlateSetupFile), typeof(PlateSetup2));
                List<FileInfo> reads = GetOrderedPlateReadFiles(new DirectoryInfo(folder).GetFiles(), type);
                foreach (FileInfo read in reads.Skip(data.PlateReads.Count))
                    data.PlateReads.Add((PlateRead)PersistenceUtility.PersistableDataStoreRead(read.FullName, typeof(PlateRead)));
            }
            return new Results(ResultCode.Success, null);
        }

        /// <summary>The plate read files of a run folder, in the order they were read. Both kinds of instrument write them alike.</summary>
        public static List<FileInfo> GetOrderedPlateReadFiles(FileInfo[] files, RIPFolderInstrumentType type)
        {
            return files.Where(f => f.Name.StartsWith(PlateReadPrefix) && f.Extension == ".xml").OrderBy(f => f.Name).ToList();
        }
    }
}
