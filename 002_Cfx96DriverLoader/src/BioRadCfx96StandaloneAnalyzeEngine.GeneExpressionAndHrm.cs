namespace Cfx96DriverLoader
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;

    using BioRad.Common;
    using BioRad.PCR.Analysis;
    using BioRad.PCR.Data.ExperimentalData2;
    using BioRad.PCR.Data.ExperimentalDataNS;

    // Left out of the build: nothing calls the gene-expression and HRM methods, and they need many
    // more vendor types than the rest of the engine.
    public partial class BioRadCfx96StandaloneAnalyzeEngine
    {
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
    }
}
