// Stand-in for Bio-Rad's CFX Manager software: the enumeration of connected instruments (the
// instrument list files, their watcher and the emulated instrument list), with only the members that
// the CFX96 loader (002) calls. Written from those callers; plain, for emulation only.
//
// An instrument list file is XML: <Instruments Name="..."> holds one <Instrument> per block, with the
// attributes Block, Base, Name, Serial, BlockIndex, Instance and Emulated, its cycler parameters as
// <Cycler><P K="key" V="value"/>...</Cycler>, its block parameters as <Block>...</Block>, and the
// instruments connected to it (satellites) as nested <Instrument> elements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using BioRad.Common;
using BioRad.PCR.Machine;

namespace BioRad.Common.Enumeration
{
    public enum Blocks { Instruments, Block1, MiniOpticon, Flagship, Satellite, Conventional, RealTime }

    public enum CyclerBases { MiniOpticon, FX96Flagship, FX96Satellite }

    public class NewEnumerationInfoEventArgs : EventArgs
    {
        /// <summary>The text of an instrument list file.</summary>
        public string m_enumerationInfo;

        public NewEnumerationInfoEventArgs(string text, Blocks blocks)
        {
            m_enumerationInfo = text;
            Blocks = blocks;
            Session = MachineCollection.Instance.Session;
        }

        /// <summary>The kind of instruments the list is for; it replaces the connected instruments of that kind.</summary>
        public Blocks Blocks { get; private set; }

        /// <summary>The machine collection's session the list was read in.</summary>
        internal int Session { get; set; }
    }

    public delegate void NewEnumerationInfoEventHandler(object sender, NewEnumerationInfoEventArgs e);

    /// <summary>
    /// Watches one instrument list file and raises <see cref="EnumerationEvent"/> with its text each
    /// time it is written. A file that is already there when the watcher starts is not reported.
    /// </summary>
    public class EnumeratorWatcher : IDisposable
    {
        private readonly string file;
        private readonly Blocks blocks;
        private readonly Timer timer;
        private readonly int session = MachineCollection.Instance.Session;
        private string stamp;

        public event NewEnumerationInfoEventHandler EnumerationEvent;

        public EnumeratorWatcher(string folder, string fileName, Blocks blocks)
        {
            file = Path.Combine(folder, fileName);
            this.blocks = blocks;
            stamp = Stamp();
            timer = new Timer(o => Poll(false), null, 100, 100);
        }

        /// <summary>Reports the file's current text, if there is a file.</summary>
        public void NewEnumeration()
        {
            Poll(true);
        }

        public void Dispose()
        {
            timer.Dispose();
        }

        private string Stamp()
        {
            FileInfo info = new FileInfo(file);
            return info.Exists ? info.LastWriteTimeUtc.Ticks + ":" + info.Length : null;
        }

        private void Poll(bool always)
        {
            lock (timer)
            {
                try
                {
                    string current = Stamp();
                    if (current == null || (current == stamp && !always))
                        return;
                    string text;
                    using (FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader reader = new StreamReader(stream))
                        text = reader.ReadToEnd();
                    stamp = current;
                    NewEnumerationInfoEventHandler handler = EnumerationEvent;
                    if (handler != null)
                        handler(this, new NewEnumerationInfoEventArgs(text, blocks) { Session = session });
                }
                catch (IOException)
                {
                    // The file is being written; the next poll reads it.
                }
            }
        }
    }

    /// <summary>
    /// The MiniOpticon discovery service. No MiniOpticon is emulated, so the stand-in starts no server.
    /// </summary>
    public class DiscoveryServer
    {
        public DiscoveryServer(string url, NewEnumerationInfoEventHandler handler, EventHandler stopped) { }

        public bool IsServerRunning { get { return false; } }
    }

    public static class EnumerationUtils
    {
        public static string GetEnumeratedConnectedInstrumentsFolderName()
        {
            return Path.Combine(ApplicationPath.DataPath, "Enumerated");
        }
    }

    public class ConnectedInstrument
    {
        public ConnectedInstrument(Blocks block, CyclerBases cyclerBase, string name, string serialNumber, int blockIndex, int instance,
            Dictionary<string, string> cyclerParameters, Dictionary<string, string> blockParameters)
        {
            Block = block;
            CyclerBase = cyclerBase;
            Name = name;
            SerialNumber = serialNumber;
            BlockIndex = blockIndex;
            Instance = instance;
            CyclerConnectionParameters = cyclerParameters;
            BlockConnectionParameters = blockParameters;
        }

        public Blocks Block { get; private set; }
        public CyclerBases CyclerBase { get; private set; }
        public string Name { get; private set; }
        public string SerialNumber { get; private set; }
        public int BlockIndex { get; private set; }
        public int Instance { get; private set; }
        /// <summary>Set for an emulated instrument, the only kind the stand-in can drive.</summary>
        public bool IsEmulated { get; internal set; }
        public Dictionary<string, string> CyclerConnectionParameters { get; private set; }
        public Dictionary<string, string> BlockConnectionParameters { get; private set; }
        public string BlockDisplayId { get { return BlockIndex == 0 ? Name : Name + "-" + BlockIndex; } }
    }

    public class ConnectedInstrumentsCollection
    {
        private readonly List<ConnectedInstrument> instruments = new List<ConnectedInstrument>();

        public void AddInstrument(ConnectedInstrument instrument) { instruments.Add(instrument); }

        /// <summary>Marks every instrument of the collection as emulated.</summary>
        public void EmulateConnections()
        {
            foreach (ConnectedInstrument instrument in instruments)
                instrument.IsEmulated = true;
        }

        public void Clear() { instruments.Clear(); }
    }

    public static class EnumerationIO
    {
        public static string Serialize(ITree<ConnectedInstrument> tree)
        {
            Node<ConnectedInstrument> root = (Node<ConnectedInstrument>)tree.Root;
            return new XElement("Instruments", new XAttribute("Name", root.Name), root.Children.Select(Serialize)).ToString();
        }

        /// <summary>All instruments of a list file, those connected to another one included.</summary>
        internal static List<ConnectedInstrument> Deserialize(string text)
        {
            return XElement.Parse(text).Descendants("Instrument").Select(e => new ConnectedInstrument(
                (Blocks)Enum.Parse(typeof(Blocks), (string)e.Attribute("Block")),
                (CyclerBases)Enum.Parse(typeof(CyclerBases), (string)e.Attribute("Base")),
                (string)e.Attribute("Name"), (string)e.Attribute("Serial"), (int)e.Attribute("BlockIndex"), (int)e.Attribute("Instance"),
                Parameters(e.Element("Cycler")), Parameters(e.Element("Block"))) { IsEmulated = (bool)e.Attribute("Emulated") }).ToList();
        }

        private static XElement Serialize(Node<ConnectedInstrument> node)
        {
            ConnectedInstrument i = node.Value;
            return new XElement("Instrument",
                new XAttribute("Block", i.Block), new XAttribute("Base", i.CyclerBase), new XAttribute("Name", i.Name),
                new XAttribute("Serial", i.SerialNumber), new XAttribute("BlockIndex", i.BlockIndex), new XAttribute("Instance", i.Instance),
                new XAttribute("Emulated", i.IsEmulated),
                Parameters("Cycler", i.CyclerConnectionParameters), Parameters("Block", i.BlockConnectionParameters),
                node.Children.Select(Serialize));
        }

        private static XElement Parameters(string name, Dictionary<string, string> parameters)
        {
            return new XElement(name, parameters.Select(p => new XElement("P", new XAttribute("K", p.Key), new XAttribute("V", p.Value))));
        }

        private static Dictionary<string, string> Parameters(XElement element)
        {
            return element.Elements("P").ToDictionary(p => (string)p.Attribute("K"), p => (string)p.Attribute("V"));
        }
    }

    public interface INode<T>
    {
        INode<T> AddChild(T value);
    }

    public interface ITree<T>
    {
        INode<T> Root { get; }
        void Clear();
    }

    internal class Node<T> : INode<T>
    {
        public string Name;
        public T Value;
        public readonly List<Node<T>> Children = new List<Node<T>>();

        public INode<T> AddChild(T value)
        {
            Node<T> child = new Node<T> { Value = value };
            Children.Add(child);
            return child;
        }
    }

    public class NodeTree<T> : ITree<T>
    {
        private readonly Node<T> root;

        private NodeTree(string name) { root = new Node<T> { Name = name }; }

        public static ITree<T> NewTree(string name) { return new NodeTree<T>(name); }

        public INode<T> Root { get { return root; } }

        public void Clear() { root.Children.Clear(); }
    }
}
