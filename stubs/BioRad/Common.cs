// Stand-in for Bio-Rad's CFX Manager software: its common services (results, paths, application
// settings, file helpers, diagnostics log, user list) and the instrument constants, with only the
// members that the CFX96 loader (002) calls. Written from those callers; plain, for emulation only.
// Every folder of the stand-in lives under its install folder, the application domain's base folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace BioRad.Common
{
    public enum ResultCode { Success, OK, Failed }

    public class Results
    {
        public Results(ResultCode code, string message)
        {
            ResultCode = code;
            Message = message;
        }

        public ResultCode ResultCode { get; set; }
        public string Message { get; set; }
        public bool IsFailed() { return ResultCode == ResultCode.Failed; }
        public bool IsSuccess() { return ResultCode == ResultCode.Success || ResultCode == ResultCode.OK; }
    }

    public static class StringUtility
    {
        public static string FormatString(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }

    public static class FileUtilities
    {
        // The stand-in ships no fluor or IST calibration files, so there is nothing to copy.
        public static void CopyFluorConfigFile() { }
        public static void CopyIstConfigFile() { }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
    }

    public static class DirectoryUtils
    {
        public static void DeleteDirectory(DirectoryInfo directory)
        {
            directory.Delete(true);
        }
    }

    public static class ApplicationPath
    {
        /// <summary>The install folder: the base folder of the application domain that hosts the software.</summary>
        public static string DirectoryPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
        internal static string DataPath { get { return Path.Combine(DirectoryPath, "CFXData"); } }
        public static string InstrumentDirectory { get { return Path.Combine(DataPath, "Instruments"); } }
        public static string TempDirectory { get { return Path.Combine(DataPath, "Temp"); } }
        public static string SimulatedConnectedInstrumentsFolderPath() { return Path.Combine(DataPath, "Simulated"); }
        public static string FlagshipConnectedInstrumentsFilename() { return "FlagshipInstruments.xml"; }
        public static string MiniOpticonConnectedInstrumentsFilename() { return "MiniOpticonInstruments.xml"; }
        public static string AllUsersSharedDocumentsPath() { return Path.Combine(DataPath, "Shared"); }
    }

    public class ApplicationStateData
    {
        public enum Setting { TestMode, StartFlagshipServerCommand, doNotStopUsb, MiniOpticonDiscoveryHttpMessageRouterUri }

        private static readonly ApplicationStateData instance = new ApplicationStateData();
        private readonly Dictionary<Setting, string> settings = new Dictionary<Setting, string>
        {
            { Setting.TestMode, false.ToString() },
            { Setting.StartFlagshipServerCommand, "FlagshipServer.exe" },
            { Setting.doNotStopUsb, string.Empty },
            // No MiniOpticon discovery router: the stand-in listens on no address.
            { Setting.MiniOpticonDiscoveryHttpMessageRouterUri, string.Empty },
        };

        public static ApplicationStateData GetInstance { get { return instance; } }

        public string this[Setting setting]
        {
            get { lock (settings) return settings[setting]; }
            set { lock (settings) settings[setting] = value; }
        }

        public bool CanDoRealTime { get { return true; } }

        // The firmware the software expects; emulated instruments report the same versions.
        public string C1000BackendFirmwareVersion = "1.0", C1000Fx2FirmwareVersion = "1.0", C1000MotorizedLidFirmwareVersion = "1.0",
            C1000DspFirmwareVersion = "1.0", C1000FrontendFirmwareVersion = "1.0", C1000TouchMotorizedLidFirmwareVersion = "1.0",
            C1000TouchDspFirmwareVersion = "1.0", C1000TouchFx2FirmwareVersion = "1.0", C1000TouchBackendFirmwareVersion = "1.0",
            C1000TouchFrontendFirmwareVersion = "1.0", CFX2CyclerMotorizedLidFirmwareVersion = "1.0", CFX2CyclerDspFirmwareVersion = "1.0",
            CFX2CyclerFx2FirmwareVersion = "1.0", CFX2CyclerBackendFirmwareVersion = "1.0", CFX2CyclerFrontendFirmwareVersion = "1.0";
    }

    /// <summary>
    /// Opens a file for exclusive use, waiting up to two seconds while another reader or writer holds it.
    /// </summary>
    public class SafeFileAccess : IDisposable
    {
        private readonly FileStream stream;

        public SafeFileAccess(string file, FileMode mode, FileAccess access, FileShare share, out SafeFileHandle handle)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    stream = new FileStream(file, mode, access, share);
                    break;
                }
                catch (IOException)
                {
                    if (attempt == 100)
                        throw;
                    Thread.Sleep(20);
                }
            }
            handle = stream.SafeFileHandle;
        }

        public void Dispose()
        {
            try
            {
                stream.Dispose();
            }
            catch (ObjectDisposedException)
            {
                // The caller closed the handle through its own stream.
            }
        }
    }
}

namespace BioRad.Common.DiagnosticsLogger
{
    public class DiagnosticsLog
    {
        private readonly string name;

        internal DiagnosticsLog(string name) { this.name = name; }

        public void Debug(string message)
        {
            Trace.WriteLine(message, name);
        }
    }

    public class DiagnosticsLogService
    {
        private static readonly DiagnosticsLogService service = new DiagnosticsLogService();

        public static DiagnosticsLogService GetService { get { return service; } }

        public DiagnosticsLog GetDiagnosticsLog(string name) { return new DiagnosticsLog(name); }
    }

    public static class WellKnownLogName
    {
        public const string DiagLoggerConfig = "DiagLoggerConfig";
    }
}

namespace BioRad.UserManagement
{
    public class UserAdminManager
    {
        private static readonly UserAdminManager instance = new UserAdminManager();

        public static UserAdminManager Instance { get { return instance; } }

        /// <summary>The stand-in knows one user: the one logged on to this machine.</summary>
        public IList UsersList { get { return new[] { Environment.UserName }; } }
    }
}

namespace BioRad.WinCE.PCR.RemoteCommands
{
    public class RemoteCommand
    {
        public enum LidForceOptions { LID_FORCE_NONE }
        public enum LidPositions { LID_DOWN }
        public enum ShippingModeState { ENABLE }
    }
}

namespace BioRad.WinCE.PCR.InstrumentData
{
    public class AlphaId
    {
        public const int c_96Realtime = 1, c_96RealTime2Color = 2, c_384Realtime = 3, c_96Conventional = 4,
            c_384Conventional = 5, c_4848Dual = 6, c_96ConventionalDeep = 7, c_MiniOpticon = 8;

        public AlphaId(int number) { AlphaIdNumber = number; }

        public int AlphaIdNumber { get; private set; }

        /// <summary>Largest sample volume, in microlitres, that the block takes.</summary>
        public double MaximumVolume
        {
            get { return AlphaIdNumber == c_384Realtime || AlphaIdNumber == c_384Conventional ? 30 : 50; }
        }
    }

    public static class CommApi
    {
        public const int c_C1000_PID = 0x1000, c_C1000Touch_PID = 0x1001, c_CFX2Cycler_PID = 0x1002, c_MiniOpticon_VID = 0x2000;
    }

    public class DeviceContext
    {
        public enum Query
        {
            c_BlockCount, c_CyclerManufacturer, c_IDSystemName, c_DeviceNumber, c_InterfaceNumber, c_PlateHoleRow,
            c_PlateHoleColumn, c_ForceLidState, c_LidControlState, c_PathId, c_IDFXPath, c_IDPath, c_SerialPath,
            c_CyclerIdL, c_CyclerId, c_DLLDeviceId, c_IDAlphaUnit, c_IDBetaModule, c_CBFirmware, c_AVRFirmware,
            c_MLFirmware, c_DSPFirmware, c_FEFirmware, c_Pid, c_Product, c_IsAVR, c_Version, c_CyclerInUse, c_ShippingMode
        }
    }

    public static class ConnectionTags
    {
        public const string MJConnectionParameter = "MJConnectionParameter", MJDeviceInstanceNum = "MJDeviceInstanceNum";
    }
}
