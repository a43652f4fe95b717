// Stand-in for Bio-Rad's CFX Manager software: run preparation and start, with only the members that
// the CFX96 loader (002) calls. Written from those callers; plain, for emulation only: a run is started
// on an emulated instrument of the stand-in's machine collection.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BioRad.Common;
using BioRad.PCR.Data.ExperimentalData2;
using BioRad.PCR.Data.ExperimentalDataNS;
using BioRad.PCR.Data.PlateSetups;
using BioRad.PCR.Machine;

namespace BioRad.PCR.RunControl
{
    public enum RunOption { StartAtPC, StartAtInstrument }

    public enum CyclerMode { RunProtocol }

    public class PrepareRunInstrumentParameters
    {
        public IMachine Machine { get; set; }
        public double RampRate { get; set; }
        public CyclerMode CyclerMode { get; set; }
        public string InstrumentDisplayName { get; set; }
        public double Volume { get; set; }
        public double LidTemperature { get; set; }
        public string LidForce { get; set; }
        public string LidPosition { get; set; }
        public string Id { get; set; }
        public double StepTemperature { get; set; }
        public ExperimentalDataConventions.PCRExperimentType ExperimentType { get; set; }
        public bool SystemChangedSampleVolume { get; set; }
        public Protocol2 Protocol { get; set; }
        public IPlateSetup Plate { get; set; }
        public bool StartAtInstrument { get; set; }
        public List<Results> ValidationResultsList { get; } = new List<Results>();
        public string DataFileName { get; set; }
        public string MJPlateSetupFilename { get; set; }
        public bool RunStarted { get; set; }
    }

    public static class PrepareRun
    {
        public static void GetProtocolForInstrument(Protocol2 protocol, PrepareRunInstrumentParameters parameters)
        {
            parameters.Protocol = protocol;
        }

        /// <summary>Records a failed result for a protocol the instrument cannot run.</summary>
        public static void ValidateRunParameters(PrepareRunInstrumentParameters parameters)
        {
            if (parameters.Protocol == null || parameters.Protocol.Steps.Count == 0 || parameters.Protocol.Cycles < 1)
                parameters.ValidationResultsList.Add(new Results(ResultCode.Failed, "The protocol has no step to run."));
            double maximum = parameters.Machine.BaseUnitDevice.AlphaId.MaximumVolume;
            if (parameters.Volume <= 0 || parameters.Volume > maximum)
                parameters.ValidationResultsList.Add(new Results(ResultCode.Failed,
                    StringUtility.FormatString("The sample volume {0} µl is outside 0 to {1} µl.", parameters.Volume, maximum)));
        }

        /// <summary>An emulated instrument reports the application's own firmware versions, so they always match.</summary>
        public static void ValidateFirmwareVersion(PrepareRunInstrumentParameters parameters) { }

        /// <summary>The plate's file name, and the names of its experiments.</summary>
        public static void GetPlateInformation(IPlateSetup plate, out string name, out ArrayList experiments)
        {
            PlateSetup2 setup = (PlateSetup2)plate;
            name = setup.Header.FullyQualifiedName;
            experiments = new ArrayList(setup.Experiments.Select(e => e.Name).ToList());
        }
    }

    public static class RunManager
    {
        /// <summary>True when a running instrument writes to the same data file.</summary>
        public static bool IsDataFileUsed(string path, out string fileName)
        {
            string full = Path.GetFullPath(path);
            fileName = MachineCollection.Instance.GetAllConnectedMachines().Select(e => e.Machine)
                .Where(m => m.IsRunningProtocol && m.RunDataFile != null && Path.GetFullPath(m.RunDataFile) == full)
                .Select(m => m.RunDataFile).FirstOrDefault();
            return fileName != null;
        }

        /// <summary>Starts the run on the instrument; the loader passes both texts empty.</summary>
        public static Results StartRun(PrepareRunInstrumentParameters parameters, string text1, string text2)
        {
            EmulatedCycler cycler = parameters.Machine as EmulatedCycler;
            if (cycler == null || cycler.IsBusy)
                return new Results(ResultCode.Failed, "The instrument cannot start a run now.");
            cycler.StartProtocol(parameters.Protocol, parameters.Plate as PlateSetup2, parameters.DataFileName);
            parameters.RunStarted = true;
            return new Results(ResultCode.Success, null);
        }
    }
}
