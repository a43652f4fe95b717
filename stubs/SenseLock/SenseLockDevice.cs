// Stand-in for the SenseLock USB protection dongle and its vendor API; not the vendor's library.
// It holds only the members KeysManager calls. Each simulated dongle is an XML file "*.dongle"
// (a serialized DongleState) in the folder named by the environment variable SENSELOCK_SIM_DIR;
// with no such setting or folder, no dongle is connected. A new dongle is a file holding only
// <DongleState><SerialNumber>...</SerialNumber></DongleState>: factory PINs, no root directory.
namespace SenseLock
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// What a simulated dongle keeps: PINs, the root directory with its files, HID mode, LED blinks.
    /// </summary>
    public class DongleState
    {
        public string SerialNumber { get; set; }
        public byte[] UserPin { get; set; } = SenseLockDevice.FactoryUserPin;
        public byte[] DeveloperPin { get; set; } = SenseLockDevice.FactoryDeveloperPin;
        public bool RootExists { get; set; }
        public List<DongleFile> Files { get; set; } = new List<DongleFile>();
        public bool HidMode { get; set; }
        public int LedBlinks { get; set; }
    }

    /// <summary>
    /// A file in the dongle's root directory (type 9 data, type 8 code module).
    /// </summary>
    public class DongleFile
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// One connected dongle.
    /// </summary>
    public class SenseLockDevice
    {
        internal static readonly byte[] FactoryUserPin = System.Text.Encoding.ASCII.GetBytes("12345678");
        internal static readonly byte[] FactoryDeveloperPin = System.Text.Encoding.ASCII.GetBytes("123456781234567812345678");
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(DongleState));

        private readonly string path;
        private FileStream stream;
        private DongleState state;
        private bool developerAuthorized;
        private bool inRoot;

        private SenseLockDevice(string path) { this.path = path; }

        public bool Opened { get { return stream != null; } }
        public string SerialNumber { get; private set; }
        public string LastResponse { get; private set; }
        public int LastResponseCode { get; private set; }

        /// <summary>
        /// The dongles in the folder that SENSELOCK_SIM_DIR names, unopened, in name order.
        /// </summary>
        public static IList<SenseLockDevice> GetConnectedDevices()
        {
            string dir = Environment.GetEnvironmentVariable("SENSELOCK_SIM_DIR");
            if (String.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return new List<SenseLockDevice>();
            return Directory.GetFiles(dir, "*.dongle").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new SenseLockDevice(f)).ToList();
        }

        public bool Open(bool exclusive)
        {
            try
            {
                stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, exclusive ? FileShare.None : FileShare.Read);
                state = (DongleState)serializer.Deserialize(stream);
                return Respond(true, 0, "opened");
            }
            catch (Exception e)
            {
                if (stream != null) stream.Dispose();
                stream = null;
                return Respond(false, 1, e.Message);
            }
        }

        /// <summary>
        /// Writes the dongle's state back and lets it go; authorization and directory are lost.
        /// </summary>
        public void Close()
        {
            if (stream == null) return;
            stream.Position = 0;
            stream.SetLength(0);
            serializer.Serialize(stream, state);
            stream.Dispose();
            stream = null;
            developerAuthorized = inRoot = false;
        }

        public void ReadDetails()
        {
            if (Respond(Opened, 1, "not opened")) SerialNumber = state.SerialNumber;
        }

        public bool ChangeCurrentDir(string dir)
        {
            inRoot = Opened && dir == "\\" && state.RootExists;
            return Respond(inRoot, 3, "no such directory");
        }

        public bool Authorize(bool developer, byte[] pin)
        {
            bool ok = Opened && SamePin(developer ? state.DeveloperPin : state.UserPin, pin);
            if (developer) developerAuthorized = ok;
            return Respond(ok, 2, "wrong PIN");
        }

        public bool DeleteRootDir()
        {
            if (!Respond(developerAuthorized, 4, "not authorized")) return false;
            if (!Respond(state.RootExists, 3, "no root directory")) return false;
            state.RootExists = inRoot = false;
            state.Files.Clear();
            return true;
        }

        /// <summary>
        /// Restores the factory PINs; refused while the root directory stands.
        /// </summary>
        public bool Reset()
        {
            if (!Respond(Opened && !state.RootExists, 5, "root directory exists")) return false;
            state.UserPin = FactoryUserPin;
            state.DeveloperPin = FactoryDeveloperPin;
            developerAuthorized = false;
            return true;
        }

        public bool CreateRootDir()
        {
            if (!Respond(Opened && !state.RootExists, 5, "root directory exists")) return false;
            state.RootExists = true;
            return true;
        }

        public bool ChangePin(bool developer, byte[] oldPin, byte[] newPin)
        {
            if (!Respond(Opened, 1, "not opened")) return false;
            byte[] current = developer ? state.DeveloperPin : state.UserPin;
            if (!Respond(SamePin(current, oldPin), 2, "wrong PIN")) return false;
            if (!Respond(newPin != null && newPin.Length == current.Length, 6, "wrong PIN length")) return false;
            if (developer) state.DeveloperPin = (byte[])newPin.Clone();
            else state.UserPin = (byte[])newPin.Clone();
            return true;
        }

        /// <summary>
        /// Creates or overwrites a file in the root directory; needs the developer PIN.
        /// </summary>
        public bool WriteFile(string name, byte[] data, int type)
        {
            if (!Respond(developerAuthorized && inRoot, 4, "not authorized")) return false;
            state.Files.RemoveAll(f => f.Name == name);
            state.Files.Add(new DongleFile { Name = name, Type = type, Data = (byte[])data.Clone() });
            return true;
        }

        public void SetAccessModeHID(bool hid)
        {
            if (Respond(developerAuthorized, 4, "not authorized")) state.HidMode = hid;
        }

        public void LedBlink()
        {
            if (Respond(Opened, 1, "not opened")) state.LedBlinks++;
        }

        private static bool SamePin(byte[] expected, byte[] given)
        {
            return given != null && expected.SequenceEqual(given);
        }

        private bool Respond(bool ok, int code, string text)
        {
            LastResponseCode = ok ? 0 : code;
            LastResponse = ok ? "ok" : text;
            return ok;
        }
    }
}
