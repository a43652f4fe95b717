namespace Cfx96DriverLoader
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    using BioRad.Common;
    using BioRad.Common.DiagnosticsLogger;
    using BioRad.PCR.Analysis;
    using BioRad.PCR.Data.ExperimentalData2;
    using BioRad.PCR.Data.ExperimentalDataNS;
    using BioRad.PCR.Machine;
    using BioRad.PCR.RunControl;
    using BioRad.Persistence;
    using BioRad.UserManagement;
    using System.Windows.Forms;


    public partial class BioRadCfx96StandaloneAnalyzeEngine
    {
        #region Member variables

        // Time out:
        private readonly int c_TimeOutPeriod;

        /// <summary>
        /// For performing synchronous call of "DataAnalysis object calls"
        /// </summary>
        private QueuedForceDataUpdate.LoadDataCallback m_AccessClientDataCallback;

        /// <summary>
        /// Used for getting data from ExperimentalData objects...
        /// </summary>
        private DataAccessHelper m_DataAccessHelper;

        /// <summary>
        /// Reference to the data analysis engine.
        /// </summary>
        private DataAnalysisEngine m_DataAnalysisEngine;

        /// <summary>
        /// A reference to a collection of ErrorReportingObjects
        /// </summary>
        private List<ErrorReportingEventArgs> m_ErrorReportingObjects;
        
        /// <summary>
        /// Used for communicating data up and down the layers of the tree.
        /// </summary>
        private ListDictionary m_GlobalData;

        /// <summary>
        /// A reference to the logging object (Diagnostics Logger).
        /// </summary>
        private static DiagnosticsLog m_Log;
        
        /// <summary>
        /// A wait object for waiting for the asynchronous data update(s).
        /// </summary>
        private AutoResetEvent m_WaitObject;

        #endregion

        #region constructors

        /// <summary>
        /// Default constructor used for statics.
        /// </summary>
        private BioRadCfx96StandaloneAnalyzeEngine()
        {
            // Timeout.Infinite makes WaitOne block with no time limit, so AnalyzeAllData returns only
            // once the engine signals completion.
            c_TimeOutPeriod = Timeout.Infinite;
            m_ErrorReportingObjects = new List<ErrorReportingEventArgs>();
        }

        #endregion

        #region construction

        /// <summary>
        /// Constructs the data analysis engine with the specified file type of edo
        /// </summary>
        /// <param name="fileType">File type specification</param>
        /// <param name="edo">ExperimentalData of the loaded file</param>
        public BioRadCfx96StandaloneAnalyzeEngine(FileType fileType,object edo): this(fileType, edo, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BioRadCfx96StandaloneAnalyzeEngine"/> class. 
        /// Performs the initializations necessary for the creation of the
        /// data analysis engine.
        /// </summary>
        /// <param name="fileType">
        /// File type specification
        /// </param>
        /// <param name="edo">
        /// ExperimentalData of the loaded file
        /// </param>
        public BioRadCfx96StandaloneAnalyzeEngine(FileType fileType,object edo, bool useHrm)
        {
            c_TimeOutPeriod = Timeout.Infinite;
            m_ErrorReportingObjects = new List<ErrorReportingEventArgs>();
            // The callback must exist before any update is queued, since it is what releases the
            // wait in AnalyzeAllData.
            m_AccessClientDataCallback     = new QueuedForceDataUpdate.LoadDataCallback(ComputationCompletedEventHandler);
            // Starts unsignaled so the first WaitOne really blocks until
            // ComputationCompletedEventHandler runs.
            m_WaitObject = new AutoResetEvent(false);

            ListDictionary globalData = new ListDictionary();

            // The log is static, so each new instance replaces the one every instance writes to.
            m_Log = DiagnosticsLogService.GetService.GetDiagnosticsLog(WellKnownLogName.DiagLoggerConfig);
            m_Log.Debug("Log created.");
            m_Log.Debug("Testing_Logger");
            // The keys added to globalData are read by name inside the analysis engine; renaming
            // any of them changes what the engine finds.
            globalData.Add("DiagnosticsLogger",m_Log);
            m_DataAccessHelper = new DataAccessHelper(edo);
            globalData.Add("EDO",edo);
            globalData.Add("DataAccessHelper",m_DataAccessHelper);

            /// for hrm usage
            if (useHrm)
            {
                // Only the presence of these keys matters; their values are null.
                globalData.Add("UseHrm",null);
                globalData.Add("OnlyHrm",null);
            }

            // ODM and OPD share the "OPD" key; an Unassigned type adds no file-type key at all.
            if (fileType.CompareTo(FileType.ODM) == 0 || fileType.CompareTo(FileType.OPD) == 0)// Eclipse
            {
                globalData.Add("OPD", null);
            }
            else if (fileType.CompareTo(FileType.TAD) == 0)
            {
                globalData.Add("TAD", null);
            }
            else if (fileType.CompareTo(FileType.PCRD) == 0)
            {
                globalData.Add("PCRD", null);
            }

            // construct the engine
            m_DataAnalysisEngine = new DataAnalysisEngine(globalData);

            // add data in the edo to the data analysis engine's file directory
            DataAnalysis dataAnalysis = m_DataAnalysisEngine;
            // Added after construction because the engine object itself must exist first; the same
            // dictionary instance is kept in m_GlobalData for the later data update.
            globalData.Add("DataAnalysis",dataAnalysis);
            globalData.Add("DataAnalysisEngine",m_DataAnalysisEngine);
            m_GlobalData = globalData;
            // Errors raised during analysis are only collected here; the static helpers turn their
            // count into errorCount.
            m_DataAnalysisEngine.ErrorReportingEvent += new DataAnalysis.ErrorReportingEventHandler(m_DataAnalysisEngine_ErrorReportingEvent);    
        }

        #endregion
        #region one step to analyze a file
        /// <summary>
        /// Analyze an ExperimentalData object that is loaded outside.
        /// </summary>
        /// <param name="edo">the loaded ExperimentalData object</param>
        /// <param name="wellGroupGuidString">the guid string of WellGroup to be analyzed</param>
        /// <param name="quantStepNumber">the quant step number of to be analyzed</param>
        /// <param name="meltCurveStepNumber">the hrm step number of to be analyzed</param>
        /// <param name="errorCount">error reporting counter</param>
        /// <returns>The data analysis engine</returns>
        public static DataAnalysisEngine StandAloneAnalyzeFile(object edo, string wellGroupGuidString, int quantStepNumber, int meltCurveStepNumber, ref int errorCount)
        {
            // The type comes from the object's class, so an ExperimentalData object is treated as
            // OPD even if it came from an ODM file.
            return BioRadCfx96StandaloneAnalyzeEngine.StandAloneAnalyzeFile(BioRadCfx96StandaloneAnalyzeEngine.GetFileType(edo), edo, wellGroupGuidString, quantStepNumber, meltCurveStepNumber, false, ref errorCount);
        }

        /// <summary>
        /// Analyze an ExperimentalData file
        /// </summary>
        /// <param name="fileName">the full path of an ExperimentalData file</param>
        /// <param name="wellGroupGuidString">the guid string of WellGroup to be analyzed</param>
        /// <param name="quantStepNumber">the quant step number of to be analyzed</param>
        /// <param name="meltCurveStepNumber">the hrm step number of to be analyzed</param>
        /// <param name="errorCount">error reporting counter</param>
        /// <returns>The data analysis engine</returns>
        public static DataAnalysisEngine StandAloneAnalyzeFile(string fileName, string wellGroupGuidString, int quantStepNumber,int meltCurveStepNumber, ref int errorCount)
        {
            // GetEDOType returns null for an unknown extension, and that null type is passed on to
            // the read.
            object edo = BioRadCfx96StandaloneAnalyzeEngine.LoadEdo(fileName);
            return BioRadCfx96StandaloneAnalyzeEngine.StandAloneAnalyzeFile(BioRadCfx96StandaloneAnalyzeEngine.GetFileType(Path.GetExtension(fileName)), edo, wellGroupGuidString, quantStepNumber, meltCurveStepNumber, false, ref errorCount);
        }

        /// <summary>
        /// General function to run DataAnalsis on an ExperimentalData object. Extend from the other two overridings.
        /// </summary>
        /// <param name="fileType">The FileType of the edo</param>
        /// <param name="edo">The ExperimentalData object</param>
        /// <param name="wellGroupGuidString">the guid string of WellGroup to be analyzed</param>
        /// <param name="quantStepNumber">the quant step number of to be analyzed</param>
        /// <param name="meltCurveStepNumber">the hrm step number of to be analyzed</param>
        /// <param name="useHrm">if we are going to use hrm calculation</param>
        /// <param name="errorCount">error reporting counter</param>
        /// <returns>The data analysis engine</returns>
        public static DataAnalysisEngine StandAloneAnalyzeFile(FileType fileType,object edo,string wellGroupGuidString,int quantStepNumber,int meltCurveStepNumber,bool useHrm,ref int errorCount)
        {
            BioRadCfx96StandaloneAnalyzeEngine standaloneAnalyzeEngine = new BioRadCfx96StandaloneAnalyzeEngine(fileType, edo, useHrm);
            standaloneAnalyzeEngine.AnalyzeAllData(wellGroupGuidString, quantStepNumber, meltCurveStepNumber);
            // The error count reflects only events raised while AnalyzeAllData ran on this fresh
            // instance.
            errorCount = standaloneAnalyzeEngine.ErrorReportingObjects.Count;
            return standaloneAnalyzeEngine.DataAnalysisEngine;
        }


        /// <summary>
        /// Scenarios are queued first and run only when the forced update below starts; a step
        /// number of -1 skips the Cq or melt curve scenario.
        /// </summary>
        internal void AnalyzeAllData(string wellGroupGuidString, int quantStepNumber, int meltCurveStepNumber)
        {
            // Get Calibration
            object calibration = null;
            // Calibration is queued with a null argument on purpose of this call path; the engine
            // decides what null means.
            m_DataAnalysisEngine.QueueUpScenario(PCR_Constants.ScenarioID.Calibration, "CoreAnalysisEngine", new object[] { calibration });

            // Get old Baseline
            m_DataAnalysisEngine.QueueUpScenario(PCR_Constants.ScenarioID.BaselineCalculation, "CoreAnalysisEngine", new object[] { ExperimentalDataConventions.PCRBaseLineMode.Default });

            // Get WellGroup
            string wellGroupName = m_DataAccessHelper.GetWellGroupName(wellGroupGuidString);
            // The scenario takes the well group name, not the guid, so the guid is resolved
            // through the data helper first.
            m_DataAnalysisEngine.QueueUpScenario(PCR_Constants.ScenarioID.WellGroup, "MyWellGroups1", new object[] { wellGroupName });

            // Get CQD
            if (quantStepNumber != -1)
            {
                m_DataAnalysisEngine.QueueUpScenario(PCR_Constants.ScenarioID.CqDetermination, "MyPCRQuant1", new object[] { quantStepNumber });
            }

            // Get Melt Curve
            if (meltCurveStepNumber != -1)
            {
                m_DataAnalysisEngine.QueueUpScenario(PCR_Constants.ScenarioID.MeltCurveCalculation, "MyMeltCurve1", new object[] { meltCurveStepNumber });
            }

            // Start the asynchronous call to Data Analysis Engine to force a compute...
            new QueuedForceDataUpdate(m_GlobalData, m_AccessClientDataCallback).AsynchUpdate();

            // Now wait for the tasks to complete ...
            m_WaitObject.WaitOne(c_TimeOutPeriod, false);
        }

        /// <summary>
        /// This function is invoked by the Data Analysis Engine to inform that all the
        /// tasks pertaining to an asynchronous compute request are completed...
        /// </summary>
        private void ComputationCompletedEventHandler()
        {
            m_WaitObject.Set();
        }

        public DataAnalysisEngine DataAnalysisEngine
        {
            get { return m_DataAnalysisEngine; }
        }

        public List<ErrorReportingEventArgs> ErrorReportingObjects
        {
            get { return m_ErrorReportingObjects; }
        }

        public static FileType GetFileType(object edo)
        {
            // ExperimentalData2 derives from ExperimentalData, so it is tested first.
            if (edo is ExperimentalData2)
            {
                return FileType.PCRD;
            }
            else if (edo is ExperimentalData)
            {
                return FileType.OPD;
            }
            // Any other object, including null, gives Unassigned.
            return FileType.Unassigned;
        }

        public static FileType GetFileType(string extension)
        {
            bool caseInSensitive = true;
            // Only leading dots are stripped, so "file.pcrd" as a whole name will not match.
            if(extension.Contains("."))
            {
                extension=extension.TrimStart(new char[]{'.'});
            }
            if (string.Compare(c_opd, extension, caseInSensitive) == 0)
            {
                return FileType.OPD;
            }
            else if (string.Compare(c_odm, extension, caseInSensitive) == 0)
            {
                return FileType.ODM;                
            }
            else if (string.Compare(c_tad, extension, caseInSensitive) == 0)
            {
                return FileType.TAD;
            }
            else if (string.Compare(c_pcrd, extension, caseInSensitive) == 0)
            {
                return FileType.PCRD;
            }
            // An empty or unknown extension gives Unassigned, and the constructor then adds no
            // file-type key.
            return FileType.Unassigned;
        }

        public static string GetFileExtension(FileType fileType)
        {
            string extension = string.Empty;
            if (fileType.CompareTo(FileType.ODM) == 0)
            {
                // Extensions come back upper case; Unassigned gives an empty string.
                return PersistenceUtility.MyiQEDOFileExtension.ToUpper().ToString(CultureInfo.InvariantCulture);
            }
            else if (fileType.CompareTo(FileType.OPD) == 0)
            {
                return PersistenceUtility.EDOFileExtension.ToUpper().ToString(CultureInfo.InvariantCulture);
            }
            else if (fileType.CompareTo(FileType.TAD) == 0)
            {
                return PersistenceUtility.MJTADFileExtension.ToUpper().ToString(CultureInfo.InvariantCulture);
            }
            else if (fileType.CompareTo(FileType.PCRD) == 0)
            {
                extension = PersistenceUtility.EDO2FileExtension.ToUpper().ToString(CultureInfo.InvariantCulture);
            }
            return extension;
        }

        public enum FileType
        {
            Unassigned = 0,
            OPD = 1,
            ODM = 2,
            TAD = 3,
            PCRD =4
        }
        #endregion
        #region misc functions

        /// <summary>
        /// This is the handler for error reporting events
        /// </summary>
        /// <param name="sender">object that has generated the error reporting event</param>
        /// <param name="args">arguments against the error reporting event</param>
        private void m_DataAnalysisEngine_ErrorReportingEvent(object sender, ErrorReportingEventArgs args)
        {
            m_ErrorReportingObjects.Add(args);
        }

        private static Type GetEDOType(string fileName)
        {
            Type edoType = null;
            // ODM and OPD files both load as ExperimentalData, matching by the end of the full
            // file name.
            if (fileName.EndsWith(c_opd, StringComparison.InvariantCultureIgnoreCase) || fileName.EndsWith(c_odm, StringComparison.InvariantCultureIgnoreCase))
            {
                return typeof(ExperimentalData);
            }
            if (fileName.EndsWith(c_tad, StringComparison.InvariantCultureIgnoreCase))
            {
                return typeof(ExperimentalData2);
            }
            if (fileName.EndsWith(c_pcrd, StringComparison.InvariantCultureIgnoreCase))
            {
                edoType = typeof(ExperimentalData2);
            }
            return edoType;
        }

        public static object LoadEdo(string fileName)
        {
            Type edoType = GetEDOType(fileName);
            return PersistenceUtility.PersistableDataStoreRead(fileName, edoType);
        }
        #endregion
    }

}
