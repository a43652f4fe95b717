/*
 * Holds the file extension strings, read once from PersistenceUtility, that GetFileType and
 * GetEDOType match case-insensitively to choose a FileType and the ExperimentalData class used to
 * load a file.
 */
namespace Cfx96DriverLoader
{
    using System.CodeDom.Compiler;
    using System.IO;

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
        #region constants

        /// <summary>
        /// Default File Extensions
        /// </summary>
        private static readonly string c_odm = PersistenceUtility.MyiQEDOFileExtension;
        /// <summary>
        /// GetEDOType loads both this extension and c_odm as ExperimentalData.
        /// </summary>
        private static readonly string c_opd = PersistenceUtility.EDOFileExtension;
        private static readonly string c_pcrd = PersistenceUtility.EDO2FileExtension;
        /// <summary>
        /// GetEDOType reads a name ending in this extension as ExperimentalData2, the same class
        /// used for c_pcrd.
        /// </summary>
        private static readonly string c_tad = PersistenceUtility.MJTADFileExtension;

        #endregion
    }
}
