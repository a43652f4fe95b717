/*
 * Maps parts of an XML run description to plain objects and back, using LINQ to XML. Each class
 * pairs a ReadXml, which pulls named child elements out of the container it is given through
 * LinqSerilizationUtils, with a WriteXml, which appends elements to the container in a fixed
 * order. Owners pass work down: Traces, AutoGain and GenotypesList create or find the child
 * element and hand it to Reading, AutoGainChannel or Genotype. Every ReadXml and WriteXml returns
 * silently on a null container, and the list readers append to lists built in the constructor.
 * NormalisationSettings also raises PropertyChanged from its setters.
 */
using System.Collections.Generic;
using Utilities.XmlParsing;
using System.Xml.Linq;

namespace RotorGeneBase.XmlParsing
{
    #region Class Traces ---------------------------------------

    /// <summary>
    /// Holds up to four Reading objects. Each one stays null until ReadXml finds its element or a
    /// caller sets it, and WriteXml uses null to mean "leave the element out".
    /// </summary>
    public class Traces
    {
        #region Fields

        Reading _tmp2 = null;

        Reading _tmp4 = null;

        Reading _tmpSample = null;

        Reading _tubeTemperature = null;

        #endregion

        #region Constructors ---------------------------------------

        public Traces()
        {

        }

        #endregion

        #region Properties

        public Reading Tmp2
        {
            get { return this._tmp2; }
            set { this._tmp2 = value; }
        }

        public Reading Tmp4
        {
            get { return this._tmp4; }
            set { this._tmp4 = value; }
        }

        public Reading TmpSample
        {
            get { return this._tmpSample; }
            set { this._tmpSample = value; }
        }

        public Reading TubeTemperature
        {
            get { return this._tubeTemperature; }
            set { this._tubeTemperature = value; }
        }
        
        #endregion

        #region Implementation

        /// <summary>
        /// Each of the four elements is looked up by name on its own. A missing element leaves its
        /// property untouched rather than setting it to null, so calling this on an object that
        /// already holds data keeps the old Reading for any trace that the XML lacks.
        /// </summary>
        public void ReadXml(XContainer traces)
        {
            if (traces == null)
                return;

            // A null result from the lookup is treated as "element absent"; only when it is
            // non-null is a fresh Reading built and filled.
            var child = LinqSerilizationUtils.GetElementByName(traces, "Tmp2");
            if (child != null)
            {
                // A new Reading is created for every element found, so an existing Reading is
                // replaced, not merged into.
                this.Tmp2 = new Reading();
                this.Tmp2.ReadXml(child);
            }

            child = LinqSerilizationUtils.GetElementByName(traces, "Tmp4");
            if (child != null)
            {
                this.Tmp4 = new Reading();
                this.Tmp4.ReadXml(child);
            }

            child = LinqSerilizationUtils.GetElementByName(traces, "TmpSample");
            if (child != null)
            {
                this.TmpSample = new Reading();
                this.TmpSample.ReadXml(child);
            }

            child = LinqSerilizationUtils.GetElementByName(traces, "TubeTemperature");
            if (child != null)
            {
                this.TubeTemperature = new Reading();
                this.TubeTemperature.ReadXml(child);
            }

        }


        /// <summary>
        /// Writes only the traces that are non-null, in the order Tmp2, Tmp4, TmpSample,
        /// TubeTemperature. Absent traces therefore produce no element at all, unlike the empty
        /// elements that the other classes here write for null values.
        /// </summary>
        public void WriteXml(XContainer traces)
        {
            if (traces == null)
                return;

            if (this.Tmp2 != null)
            {
                XElement child = new XElement("Tmp2");
                // The new element has no parent, so Add attaches it into the tree instead of
                // copying it; the content that Reading.WriteXml adds afterwards therefore ends up
                // inside the container.
                traces.Add(child);
                this.Tmp2.WriteXml(child);
            }
            if (this.Tmp4 != null)
            {
                XElement child = new XElement("Tmp4");
                traces.Add(child);
                this.Tmp4.WriteXml(child);
            }
            if (this.TmpSample != null)
            {
                XElement child = new XElement("TmpSample");
                traces.Add(child);
                this.TmpSample.WriteXml(child);
            }
            if (this.TubeTemperature != null)
            {
                XElement child = new XElement("TubeTemperature");
                traces.Add(child);
                this.TubeTemperature.WriteXml(child);
            }
        }

        #endregion
    }

    #endregion

    #region Class AutoGain ---------------------------------------

    /// <summary>
    /// Groups a temperature, a mode and a list of per-channel settings, read from and written to
    /// one container element.
    /// </summary>
    public class AutoGain
    {
        #region Fields 

        int? _temperature;

        int? _mode;

        List<AutoGainChannel> _autoGainChannels;

        #endregion

        #region Constructors ---------------------------------------

        public AutoGain()
        {
            // Creating the list here lets ReadXml append and WriteXml iterate with no null check.
            // The setter is private, so outside code can change the list's contents but cannot
            // swap in another list or set it to null.
            this.AutoGainChannels = new List<AutoGainChannel>();
        }

        #endregion

        #region Properties

        public int? Temperature
        {
            get { return this._temperature; }
            set { this._temperature = value; }
        }

        public int? Mode
        {
            get { return this._mode; }
            set { this._mode = value; }
        }

        public List<AutoGainChannel> AutoGainChannels
        {
            get { return this._autoGainChannels; }
            private set { this._autoGainChannels = value; }
        }
        
        #endregion

        #region Implementation

        /// <summary>
        /// The two scalar values are overwritten on every call. Channels are appended to the
        /// existing list, never cleared first, so reading two channel elements into the same
        /// instance twice leaves four entries.
        /// </summary>
        public void ReadXml(XContainer autoGain)
        {
            if (autoGain == null)
                return;

            this.Temperature = LinqSerilizationUtils.GetElementIntValue(autoGain, "Temperature");
            this.Mode = LinqSerilizationUtils.GetElementIntValue(autoGain, "Mode");

            // Every AutoGainChannel element under the container is read, and they are added in the
            // order the lookup returns them.
            IEnumerable<XElement> children = LinqSerilizationUtils.GetElementsByName
                                             (
                                                autoGain,
                                                "AutoGainChannel"
                                             );

            AutoGainChannel autoGainChannel;
            foreach (var child in children)
            {
                autoGainChannel = new AutoGainChannel();
                autoGainChannel.ReadXml(child);
                this.AutoGainChannels.Add(autoGainChannel);
            }
        }

        public void WriteXml(XContainer autoGain)
        {
            if (autoGain == null)
                return;

            // An XElement given null content is written as an empty element, so a null Temperature
            // or Mode still produces a Temperature or Mode tag, just with no text.
            autoGain.Add(new XElement("Temperature", this.Temperature));
            autoGain.Add(new XElement("Mode", this.Mode));

            // Each channel gets its own AutoGainChannel element, attached before the channel fills
            // it, and the elements follow list order, which keeps a write-then-read round trip in
            // the same order.
            foreach (var autoGainChannel in this.AutoGainChannels)
            {
                var child = new XElement("AutoGainChannel");
                autoGain.Add(child);
                autoGainChannel.WriteXml(child);
            }
        }

        #endregion
    }

    #endregion

    #region Class AutoGainChannel ---------------------------------

    /// <summary>
    /// Flat record of seven values for one channel, six integers and one string reference, each
    /// stored in a child element of the same name.
    /// </summary>
    public class AutoGainChannel
    {
        #region Fields

        int? _tubePosition;

        int? _maxReading;

        int? _minReading;

        string _channelTypeRef;

        int? _calibrationMode;

        int? _minGain;

        int? _maxGain;

        #endregion

        #region Constructors ---------------

        public AutoGainChannel()
        {

        }

        #endregion

        #region Properties

        public int? TubePosition
        {
            get { return this._tubePosition; }
            set { this._tubePosition = value; }
        }

        public int? MaxReading
        {
            get { return this._maxReading; }
            set { this._maxReading = value; }
        }

        public int? MinReading
        {
            get { return this._minReading; }
            set { this._minReading = value; }
        }

        public string ChannelTypeRef
        {
            get { return this._channelTypeRef; }
            set { this._channelTypeRef = value; }
        }

        public int? CalibrationMode
        {
            get { return this._calibrationMode; }
            set { this._calibrationMode = value; }
        }

        public int? MinGain
        {
            get { return this._minGain; }
            set { this._minGain = value; }
        }

        public int? MaxGain
        {
            get { return this._maxGain; }
            set { this._maxGain = value; }
        }    
        
        #endregion

        #region Implementation

        /// <summary>
        /// Every field is overwritten from the child element with the matching name. ChannelTypeRef
        /// is read as a string and the other six are read as integers.
        /// </summary>
        public void ReadXml(XContainer autoGainChannel)
        {
            if (autoGainChannel == null)
                return;

            this.TubePosition = LinqSerilizationUtils.GetElementIntValue(autoGainChannel, "TubePosition");
            this.MaxReading = LinqSerilizationUtils.GetElementIntValue(autoGainChannel, "MaxReading");
            this.MinReading = LinqSerilizationUtils.GetElementIntValue(autoGainChannel, "MinReading");
            this.ChannelTypeRef = LinqSerilizationUtils.GetElementStringValue(autoGainChannel, "ChannelTypeRef");
            this.CalibrationMode = LinqSerilizationUtils.GetElementIntValue(autoGainChannel, "CalibrationMode");
            this.MinGain = LinqSerilizationUtils.GetElementIntValue(autoGainChannel, "MinGain");
            this.MaxGain = LinqSerilizationUtils.GetElementIntValue(autoGainChannel, "MaxGain");
        }

        /// <summary>
        /// Always writes all seven elements in this fixed order. A null value becomes an empty
        /// element rather than being skipped, so the element set stays the same whatever values are
        /// set.
        /// </summary>
        public void WriteXml(XContainer autoGainChannel)
        {
            if (autoGainChannel == null)
                return;

            autoGainChannel.Add(new XElement("TubePosition", this.TubePosition));
            autoGainChannel.Add(new XElement("MaxReading", this.MaxReading));
            autoGainChannel.Add(new XElement("MinReading", this.MinReading));
            autoGainChannel.Add(new XElement("ChannelTypeRef", this.ChannelTypeRef));
            autoGainChannel.Add(new XElement("CalibrationMode", this.CalibrationMode));
            autoGainChannel.Add(new XElement("MinGain", this.MinGain));
            autoGainChannel.Add(new XElement("MaxGain", this.MaxGain));
        }

        #endregion
    }

    #endregion

    #region Class GenotypesList -----------------------------

    /// <summary>
    /// Reads and writes a list of Genotype entries that sit inside a wrapper element named
    /// Genotypes, one level below the container passed in.
    /// </summary>
    public class GenotypesList
    {
        #region Fields

        List<Genotype> _genotypes;

        #endregion

        #region Constructors ----------------------------------

        public GenotypesList()
        {
            // Built here so that ReadXml can append to the list and WriteXml can loop over it
            // without a null check; the private setter stops outside code from replacing it.
            this.Genotypes = new List<Genotype>();
        }

        #endregion

        #region Properties 

        public List<Genotype> Genotypes
        {
            get { return this._genotypes; }
            private set { this._genotypes = value; }
        }
        
        #endregion

        #region Implementation

        public void ReadXml(XContainer genotypes)
        {
            if (genotypes == null)
                return;

            // The container given is the parent of the wrapper, not the wrapper itself, so the
            // lookup first steps down to Genotypes and the Genotype entries are then taken from
            // there.
            var genotypesElement = LinqSerilizationUtils.GetElementByName(genotypes, "Genotypes");

            var children = LinqSerilizationUtils.GetElementsByName
                           (
                              genotypesElement,
                              "Genotype"
                           );

            Genotype genotype;
            // Entries are appended to the existing list without clearing it, so a second read into
            // the same instance adds every genotype again.
            foreach (var child in children)
            {
                genotype = new Genotype();
                genotype.ReadXml(child);
                this.Genotypes.Add(genotype);
            }
        }

        public void WriteXml(XContainer genotypes)
        {
            if (genotypes == null)
                return;


            // The wrapper is written even when the list is empty, so an empty list still produces
            // a bare Genotypes element and a later read finds the wrapper with no entries in it.
            XElement genotypesElement = new XElement("Genotypes");
            genotypes.Add(genotypesElement);

            XElement genotypeElement;
            foreach (var genotype in this.Genotypes)
            {
                // Each Genotype element is attached to the wrapper first and then filled in place
                // by the genotype, keeping list order.
                genotypeElement = new XElement("Genotype");
                genotypesElement.Add(genotypeElement);

                genotype.WriteXml(genotypeElement);
            }
        }

        #endregion
    }

    #endregion

    #region Class Genotype ------------------------------------

    /// <summary>
    /// One genotype entry holding a name, a short name and an integer BinBits value, each stored in
    /// a child element of the same name.
    /// </summary>
    public class Genotype
    {
        #region Fields 

        string _name;

        string _shortName;

        int? _binBits;

        #endregion

        #region Constructors ------------------------

        public Genotype()
        {

        }

        #endregion

        #region Properties 

        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public string ShortName
        {
            get { return this._shortName; }
            set { this._shortName = value; }
        }

        public int? BinBits
        {
            get { return this._binBits; }
            set { this._binBits = value; }
        }
        
        #endregion

        #region Implementation 

        /// <summary>
        /// All three properties are overwritten from the elements with matching names; Name and
        /// ShortName are read as strings and BinBits as an integer.
        /// </summary>
        public void ReadXml(XContainer genotype)
        {
            if (genotype == null)
                return;

            this.Name = LinqSerilizationUtils.GetElementStringValue(genotype, "Name");
            this.ShortName = LinqSerilizationUtils.GetElementStringValue(genotype, "ShortName");
            this.BinBits = LinqSerilizationUtils.GetElementIntValue(genotype, "BinBits");
        }

        /// <summary>
        /// Writes the three elements in a fixed order; null values become empty elements instead of
        /// being left out.
        /// </summary>
        public void WriteXml(XContainer genotype)
        {
            if (genotype == null)
                return;

            genotype.Add(new XElement("Name", this.Name));
            genotype.Add(new XElement("ShortName", this.ShortName));
            genotype.Add(new XElement("BinBits", this.BinBits));
        }

        #endregion
    }

    #endregion

    #region Class NormalisationSettings ----------------------------------

    /// <summary>
    /// Eight nullable normalisation settings. Every setter stores the value and then raises
    /// PropertyChanged with its own property name, while ReadXml writes the backing fields
    /// directly.
    /// </summary>
    public class NormalisationSettings : System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields ----------------------

        /// <summary>
        /// Every setting starts as null, and WriteXml turns a null into an empty element rather
        /// than dropping it.
        /// </summary>
        bool? _normaliseEnabled = null;

        int? _normaliseIgnoreFirst = null;

        bool? _normaliseSlopeCorrection = null;

        double? _normaliseNTCPercentage = null;

        int? _normaliseMinimumReactionEfficiency = null;

        bool? _normaliseMinimumReactionEffOn = null;

        bool? _normaliseDynamicTube = null;

        int? _algorithm = null;
          
        #endregion

        #region Constructors ------------------

        public NormalisationSettings()
        {

        }

        #endregion

        #region Properties 

        public bool? NormaliseEnabled
        {
            get
            {
                return this._normaliseEnabled;
            }
            set
            {
                this._normaliseEnabled = value;
                // The event is raised after the field is set, so a handler that reads the property
                // sees the new value. It is raised on every assignment, including when the value
                // does not change.
                this.NotifyPropertyChanged("NormaliseEnabled");
            }
        }

        public int? NormaliseIgnoreFirst
        {
            get
            {
                return this._normaliseIgnoreFirst;
            }
            set
            {
                this._normaliseIgnoreFirst = value;
                this.NotifyPropertyChanged("NormaliseIgnoreFirst");
            }
        }

        public bool? NormaliseSlopeCorrection
        {
            get
            {
                return this._normaliseSlopeCorrection;
            }
            set
            {
                this._normaliseSlopeCorrection = value;
                this.NotifyPropertyChanged("NormaliseSlopeCorrection");
            }
        }

        public double? NormaliseNTCPercentage
        {
            get
            {
                return this._normaliseNTCPercentage;
            }
            set
            {
                this._normaliseNTCPercentage = value;
                this.NotifyPropertyChanged("NormaliseNTCPercentage");
            }
        }

        public int? NormaliseMinimumReactionEfficiency
        {
            get
            {
                return this._normaliseMinimumReactionEfficiency;
            }
            set
            {
                this._normaliseMinimumReactionEfficiency = value;
                this.NotifyPropertyChanged("NormaliseMinimumReactionEfficiency");
            }
        }

        public bool? NormaliseMinimumReactionEffOn
        {
            get
            {
                return this._normaliseMinimumReactionEffOn;
            }
            set
            {
                this._normaliseMinimumReactionEffOn = value;
                this.NotifyPropertyChanged("NormaliseMinimumReactionEffOn");
            }
        }

        public bool? NormaliseDynamicTube
        {
            get
            {
                return this._normaliseDynamicTube;
            }
            set
            {
                this._normaliseDynamicTube = value;
                this.NotifyPropertyChanged("NormaliseDynamicTube");
            }
        }

        public int? Algorithm
        {
            get
            {
                return this._algorithm;
            }
            set
            {
                this._algorithm = value;
                this.NotifyPropertyChanged("Algorithm");
            }
        }
        
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Implementation -------------------------

        /// <summary>
        /// Assigns the backing fields, not the properties, so loading raises no PropertyChanged
        /// events; anything bound to these properties is not told about the loaded values unless
        /// NotifyPropertyChanged is called afterwards.
        /// </summary>
        public void ReadXml(XContainer normalisationSettings)
        {
            if (normalisationSettings == null)
                return;

            // The four boolean settings are parsed by comparing the element's text with the
            // Utils.TrueValue and Utils.FalseValue tokens, not with .NET's own boolean parsing.
            this._normaliseEnabled = LinqSerilizationUtils.GetElementBoolValue
                                     (
                                        normalisationSettings,
                                        "NormaliseEnabled",
                                        Utils.TrueValue,
                                        Utils.FalseValue
                                     );

            this._normaliseIgnoreFirst = LinqSerilizationUtils.GetElementIntValue
                                         (
                                            normalisationSettings,
                                            "NormaliseIgnoreFirst"
                                         );

            this._normaliseSlopeCorrection = LinqSerilizationUtils.GetElementBoolValue
                                             (
                                                normalisationSettings,
                                                "NormaliseSlopeCorrection",
                                                Utils.TrueValue,
                                                Utils.FalseValue
                                             );

            // The NTC percentage is the only setting here read as a double; the remaining
            // non-boolean settings are read as integers.
            this._normaliseNTCPercentage = LinqSerilizationUtils.GetElementDoubleValue
                                           (
                                              normalisationSettings,
                                              "NormaliseNTCPercentage"
                                           );

            this._normaliseMinimumReactionEfficiency = LinqSerilizationUtils.GetElementIntValue
                                                       (
                                                          normalisationSettings,
                                                          "NormaliseMinimumReactionEfficiency"
                                                       );

            this._normaliseMinimumReactionEffOn = LinqSerilizationUtils.GetElementBoolValue
                                                  (
                                                     normalisationSettings,
                                                     "NormaliseMinimumReactionEffOn",
                                                     Utils.TrueValue,
                                                     Utils.FalseValue
                                                  );

            this._normaliseDynamicTube = LinqSerilizationUtils.GetElementBoolValue
                                         (
                                            normalisationSettings,
                                            "NormaliseDynamicTube",
                                            Utils.TrueValue,
                                            Utils.FalseValue
                                         );

            this._algorithm = LinqSerilizationUtils.GetElementIntValue
                              (
                                 normalisationSettings,
                                 "Algorithm"
                              );
        }
        
        /// <summary>
        /// Writes all eight settings in a fixed order. The booleans pass through
        /// Utils.ConvertBoolToRotorGene3000String rather than being written as raw bool values,
        /// while the integers and the double are formatted by XElement itself.
        /// </summary>
        public void WriteXml(XContainer element)
        {
            if (element == null)
                return;

            element.Add(new XElement("NormaliseEnabled", Utils.ConvertBoolToRotorGene3000String(this._normaliseEnabled)));
            element.Add(new XElement("NormaliseIgnoreFirst", this._normaliseIgnoreFirst));
            element.Add(new XElement("NormaliseSlopeCorrection", Utils.ConvertBoolToRotorGene3000String(this._normaliseSlopeCorrection)));
            element.Add(new XElement("NormaliseNTCPercentage", this._normaliseNTCPercentage));
            element.Add(new XElement("NormaliseMinimumReactionEfficiency", this._normaliseMinimumReactionEfficiency));
            element.Add(new XElement("NormaliseMinimumReactionEffOn", Utils.ConvertBoolToRotorGene3000String(this._normaliseMinimumReactionEffOn)));
            element.Add(new XElement("NormaliseDynamicTube", Utils.ConvertBoolToRotorGene3000String(this._normaliseDynamicTube)));
            element.Add(new XElement("Algorithm", this._algorithm));
        }

        /// <summary>
        /// Convenience overload that builds a detached NormalisationSettings element, fills it
        /// through the other overload and returns it for the caller to attach.
        /// </summary>
        public XElement WriteXml()
        {
            XElement child = new XElement("NormalisationSettings");
            this.WriteXml(child);
            return child;
        }


        /// <summary>
        /// Raises PropertyChanged for the given name and does nothing when there are no
        /// subscribers. It is public, so outside code can also raise it, for example after a
        /// ReadXml that changed the fields without any notification.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

    #endregion
}
