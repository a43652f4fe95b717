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
    using BioRad.Math;
    using BioRad.PCR.Analysis;
    using BioRad.PCR.Analysis.DataProviders;
    using BioRad.PCR.Data.ExperimentalData2;
    using BioRad.PCR.Data.ExperimentalDataNS;
    using BioRad.PCR.Data.ExperimentalDataNS.DataAnalysisControl;
    using BioRad.PCR.DataStructure;
    using BioRad.PCR.Machine;
    using BioRad.PCR.RunControl;
    using BioRad.PCR.UserControls;
    using BioRad.Persistence;
    using BioRad.UserManagement;
    using BioRad.WinCE.Persistence;
    using BioRad.WinCE.Persistence.SystemLocalized;
    using BioRad.WinCE.Utilities;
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
            // Minus one makes WaitOne block with no time limit, so AnalyzeAllData returns only
            // once the engine signals completion.
            c_TimeOutPeriod = -1;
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
            c_TimeOutPeriod = -1;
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
            if (edo is ExperimentalData)
            {
                return FileType.OPD;
            }
            else if (edo is ExperimentalData2)
            {
                return FileType.PCRD;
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

        /// <summary>
        /// Gets the gene expression data store.
        /// </summary>
        /// <param name="dataAnalysisEngine">The data analysis engine.</param>
        /// <returns>the GeneExpressionDataStore</returns>
        private static GeneExpressionDataStore GetGeneExpressionDataStore(DataAnalysisEngine dataAnalysisEngine)
        {
            IAnalysisObject geneExpressionObject = dataAnalysisEngine["MyGeneExpression1"] as IAnalysisObject;
            ListDictionary geneExpressionDictionary = new ListDictionary();
            geneExpressionDictionary.Add("GeneExpressionDataStore", null);

            // Throws if the analysis object is missing, since the lookup result is used without a
            // null check.
            return geneExpressionObject.GetData(geneExpressionDictionary)["GeneExpressionDataStore"] as GeneExpressionDataStore;
        }

        /// <summary>
        /// Gets the gene expression data store.
        /// </summary>
        /// <param name="fileName">Name of the edo file.</param>
        /// <param name="errorCount">The error count.</param>
        /// <returns>the GeneExpressionDataStore</returns>
        public static GeneExpressionDataStore GetGeneExpressionDataStore(string fileName, ref int errorCount)
        {
            object edo = LoadEdo(fileName);
            DataAccessHelper daHelper = new DataAccessHelper(edo);
            // Uses the first well group and first data reading step; a file with none of either
            // throws here.
            string wellGroupGuidString = daHelper.WellGroupGuidStrings[0];
            int quantStepNumber = daHelper.DataReadingStepNumbers[0];
            return GetGeneExpressionDataStore(GetFileType(Path.GetExtension(fileName)), edo, wellGroupGuidString, quantStepNumber, ref errorCount);
        }

        /// <summary>
        /// Gets the gene expression data store.
        /// </summary>
        /// <param name="fileType">The stype of file.</param>
        /// <param name="edo">The edo.</param>
        /// <param name="wellGroupGuidString">The well group guid string.</param>
        /// <param name="quantStepNumber">The quant step number.</param>
        /// <param name="errorCount">The error count.</param>
        /// <returns>the GeneExpressionDataStore</returns>
        public static GeneExpressionDataStore GetGeneExpressionDataStore(FileType fileType, object edo, string wellGroupGuidString, int quantStepNumber, ref int errorCount)
        {
            GeneExpressionDataStore geneExpressionDataStore;
            // Passing -1 as the melt step queues no melt curve scenario.
            DataAnalysisEngine dataAnalysisEngine = StandAloneAnalyzeFile(fileType, edo, wellGroupGuidString, quantStepNumber, -1, false, ref errorCount);
            try
            {
                geneExpressionDataStore = GetGeneExpressionDataStore(dataAnalysisEngine);
            }
            finally
            {
                if (dataAnalysisEngine != null)
                {
                    // Aborting and clearing the queue stops leftover engine work once the result
                    // has been taken, even when reading it throws.
                    ExecutablePriorityQueue queue = (ExecutablePriorityQueue)dataAnalysisEngine.SynchObject;
                    queue.SetAbortingFlag(true);
                    queue.Clear();
                }
            }
            return geneExpressionDataStore;
        }

        /// <summary>
        /// Gets the HRM study datasets.
        /// </summary>
        /// <param name="edo">The EDO.</param>
        /// <param name="wellGroupGuidString">The well group guid string.</param>
        /// <param name="meltCurveStepNumber">The melt curve step number.</param>
        /// <param name="dae">The dae.</param>
        private static List<HighResMeltImportedDataset> GetHrmStudyDatasetFromEngine(ExperimentalData edo, string wellGroupGuidString, int meltCurveStepNumber,
                                                         DataAnalysisEngine dae)
        {
            HighResMeltDataStore hrmDataStore = ((HighResMelt)dae["MyHighResMelt1"]).GetData_HrmDataStore();
            if (hrmDataStore == null)
            {
                return null;
            }
            string wellGroupName;
            // Minus one stays as the seed Tm when the data is not an ExperimentalData2.
            double userSeedTm = -1;
            ExperimentalData2 edo2 = edo as ExperimentalData2;
            if (edo2 != null)
            {
                wellGroupName = edo2.PlateSetup2Data.GetWellGroupName(wellGroupGuidString);
                userSeedTm = edo2.DataAnalysisParametersSet.HrmCalibration.GetMedianTm();
            }
            else
            {
                wellGroupName = "All Wells";
            }
            // Example: name "run1", guid "g", step 5 gives "run1_g_5"; each fluor then adds "_"
            // and its name.
            string prefix = string.Format("{0}_{1}_{2}", edo.Header.FullyQualifiedName, wellGroupGuidString, meltCurveStepNumber.ToString(CultureInfo.InvariantCulture));
            DateTime runStartTime;
            string opticalHeadSerialNumber;
            if (edo2 != null && edo2.RunInfo != null)
            {
                runStartTime = edo2.RunInfo.RunStartTime;
                opticalHeadSerialNumber = edo2.RunInfo.OHSerialNumber;
            }
            else
            {
                // Without run info the start time is DateTime.MinValue and the serial number is
                // empty.
                runStartTime = DateTime.MinValue;
                opticalHeadSerialNumber = string.Empty;
            }
            int rowsCount;
            int columnsCount;
            if (edo2 != null)
            {
                rowsCount = edo2.PlateSetup2Data.RowsCount;
                columnsCount = edo2.PlateSetup2Data.ColumnsCount;
            }
            else
            {
                rowsCount = edo.PlateSetupObj.RowsCount;
                columnsCount = edo.PlateSetupObj.ColumnsCount;
            }
            List<HighResMeltImportedDataset> toReturn = new List<HighResMeltImportedDataset>();
            foreach (HighResMeltFluorDataSet data in hrmDataStore.HighResMeltFluorDataSets.Values)
            {
                // The context is reset to Initialized on each fluor's applied parameters before
                // the dataset copies them.
                data.GetAppliedDataAnalysisParameters().AnalysisContext = HrmAnalysisContext.Initialized;
                string suffix = prefix + "_" + data.Fluor.FluorName;
                HighResMeltImportedDataset dataset = new HighResMeltImportedDataset(
                    data,
                    meltCurveStepNumber,
                    wellGroupName,
                    suffix,
                    opticalHeadSerialNumber,
                    runStartTime,
                    rowsCount,
                    columnsCount,
                    edo.Header.FullyQualifiedName,
                    userSeedTm);
                toReturn.Add(dataset);
            }
            return toReturn;
        }

        /// <summary>
        /// Gets the HRM study datasets.
        /// </summary>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="edo">The EDO.</param>
        /// <param name="wellGroupGuidString">The well group guid string.</param>
        /// <param name="meltCurveStepNumber">The melt curve step number.</param>
        /// <param name="errorCount">The error count if an error occures</param>
        public static List<HighResMeltImportedDataset> GetHrmStudyDatasets(FileType fileType, ExperimentalData2 edo, string wellGroupGuidString, int meltCurveStepNumber, ref int errorCount)
        {
            // The Seed context must be set before the analysis runs so the calibration info is
            // produced; the saved context value is not restored.
            foreach (FluorAnalysisParameters fluorAnalysisParameters in edo.DataAnalysisParametersSet[wellGroupGuidString, meltCurveStepNumber].FluorDataAnalysisParamArray)
            {
                HrmAnalysisContext context = fluorAnalysisParameters.HrmDataAnalysisParams.AnalysisContext;
                // we need this context to get the calibration info
                fluorAnalysisParameters.HrmDataAnalysisParams.AnalysisContext = HrmAnalysisContext.Seed;
            }
            DataAnalysisEngine dae = StandAloneAnalyzeFile(fileType, edo, wellGroupGuidString, -1, meltCurveStepNumber, true, ref errorCount);
            foreach (FluorAnalysisParameters fluorAnalysisParameters in edo.DataAnalysisParametersSet[wellGroupGuidString, meltCurveStepNumber].FluorDataAnalysisParamArray)
            {
                // set the context to normal
                fluorAnalysisParameters.HrmDataAnalysisParams.AnalysisContext = HrmAnalysisContext.Initialized;
            }
            List<HighResMeltImportedDataset> toReturn;
            try
            {
                // get the data
                toReturn = GetHrmStudyDatasetFromEngine(edo, wellGroupGuidString, meltCurveStepNumber, dae);
            }
            finally
            {
                if (dae != null)
                {
                    ExecutablePriorityQueue queue = (ExecutablePriorityQueue)dae.SynchObject;
                    queue.SetAbortingFlag(true);
                    queue.Clear();
                }
            }
            return toReturn;

        }
        #endregion
    }

}
