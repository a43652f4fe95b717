using System.Collections.Generic;
using System.Linq;
using BioRad.Persistence;
using BioRad.PCR.Data.ExperimentalData2;
using BioRad.PCR.Data.PlateSetups;
using BioRad.PCR.UserControls.Analysis;
using BioRad.PCR.UserControls.WellCellType;

// Left out of the build: nothing calls UpdateDataFileForOpen, and it needs the vendor editor's view
// types.
namespace Cfx96DriverLoader
{
    public partial class BioRadCfx96DriverLoader
    {
        /// <summary>
        /// Updates sample names and view settings of the data file.
        /// </summary>
        public void UpdateDataFileForOpen(string filePath, List<DTMPosition> usingPositions)
        {
            ExperimentalData2 experimentalData = OpenFile<ExperimentalData2>(filePath);
            PlateSetup2 mjPlateSetup = experimentalData.PlateSetup2Data;
            List<int> positions = new List<int>();
            List<int> fluors = new List<int>();
            if (mjPlateSetup != null)
            {
                for (int plateIndex = 0; plateIndex < mjPlateSetup.WellsCount; plateIndex++)
                {
                    // A position with no entry in usingPositions gets an empty sample name and is
                    // left out of the selection.
                    DTMPosition dtmPosition = usingPositions.FirstOrDefault(o => o.Key == plateIndex);
                    string fullSampleName = "";
                    if (dtmPosition != null)
                    {
                        positions.Add(plateIndex);
                        
                        // FullId takes priority over ReagentName as the sample name.
                        if (dtmPosition.FullId != null)
                            fullSampleName = dtmPosition.FullId;
                        else if (dtmPosition.ReagentName != null)
                            fullSampleName = dtmPosition.ReagentName;
                    }
                    mjPlateSetup.SetSampleCondition(new List<int>() { plateIndex }, fullSampleName, false);
                }

                fluors = mjPlateSetup.Fluors.Select(o => o.FluorId).ToList();
            }

            PersistableData controls = new PersistableData();
            {

                PersistableData viewSettings = new PersistableData();
                {
                    AnalysisPlateControlViewSettings controlViewSettings = new AnalysisPlateControlViewSettings(WellCellTextType.WellCellFluorophorAndText);
                    // These keys are control paths read by the analysis UI when it loads the file;
                    // a changed string stops that view from picking up the setting.
                    viewSettings.Add("m_PlateControl..m_LowerQuadrantsSplitContainer..m_MainSplitContainer.m_QuantitationPanel.m_QuantitationTabPage.m_MainTabControl.m_AnalysisTabs.DataAnalysisForm.", controlViewSettings);
                    viewSettings.Add("m_PlateControl..m_LowerQuadrantsSplitContainer..m_MainSplitContainer.m_FsdPanel.m_FsdTabPage.m_TabControlForRemovedTabs.m_AnalysisTabs.DataAnalysisForm.", controlViewSettings);
                    viewSettings.Add("m_AnalysisPlateControl..m_LowerQuadrantsSplitContainer..m_MainSplitContainer.m_MeltCurvePanel.m_MeltCurveTabPage.m_TabControlForRemovedTabs.m_AnalysisTabs.DataAnalysisForm.", controlViewSettings);
                    viewSettings.Add("m_PlateControl..m_ControlPanelSplitContainer..m_MainSplitContainer.m_EndPointPanel.m_EndPointTabPage.m_MainTabControl.m_AnalysisTabs.DataAnalysisForm.", controlViewSettings);
                    viewSettings.Add("m_PlateControl..m_LowerVerticalSplitContainer..m_MainHorizontalSplitContainer.allelicDiscriminationPanel1.m_AllelicDiscriminationTabPage.m_MainTabControl.m_AnalysisTabs.DataAnalysisForm.", controlViewSettings);
                    viewSettings.Add("m_PlateControl..m_LeftSplitContainer..m_MainSplitContainer.M_QCAnalysisPanel.m_QCTabPage.m_MainTabControl.m_AnalysisTabs.DataAnalysisForm.", controlViewSettings);
                    controls.Add("controls", viewSettings);

                    FluorWellSelection FluorWellSelection = new FluorWellSelection(positions, fluors);
                    {
                        AnalysisSelection analysisSelection = new AnalysisSelection(FluorWellSelection, new GeneConditionSelection());
                        analysisSelection.ReplaceWellSelections(positions);
                        controls.Add("selections", analysisSelection);

                        experimentalData.SetViewSettings(controls);
                        // The file is rewritten in place with the new sample names and view
                        // settings.
                        experimentalData.WriteExperimentalData();
                    }
                }
            }
        }
    }
}
