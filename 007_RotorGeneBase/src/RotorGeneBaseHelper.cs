/*
 * Helpers for a Rotor-Gene experiment and its data folder. Two processed-result text files in a
 * data folder act as a cache: the results count as dirty when either file is missing, and deleting
 * both forces that state. Window helpers run their changes on the WPF dispatcher thread.
 * ReplaceOrAddSettings writes parsed calculation settings into the experiment's analysis for one
 * channel. FillData rebuilds the sample list and auto-gain tube positions from run info, and uses
 * the colour converter to turn each point's colour into the integer form the experiment stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using CalculationLib;
using RotorGeneBase.XmlParsing;
using System.Windows.Media;

namespace RotorGeneBase
{
    public class RotorGeneBaseHelper
    {
        /// <summary>
        /// True when either processed file is missing, so one deleted file is enough to mark the
        /// results dirty.
        /// </summary>
        public static bool IsProcessedResultsDirty( string dataFolderPath )
        {
            string fluorValuesPath =  GetProcessedFluorValuesFilePath( dataFolderPath );
            string ctValuesPath = GetProcessedCtValuesFilePath( dataFolderPath );

            return ( !File.Exists( fluorValuesPath ) || !File.Exists( ctValuesPath ) );
        }

        /// <summary>
        /// Deletes both processed files, so IsProcessedResultsDirty returns true afterwards; the
        /// File.Exists checks mean a missing file raises no error.
        /// </summary>
        public static void SetProcSettingDirty( string dataFolderPath )
        {
            string fluorValuesPath = GetProcessedFluorValuesFilePath( dataFolderPath );
            string ctValuesPath = GetProcessedCtValuesFilePath( dataFolderPath );

            if ( File.Exists( fluorValuesPath ) )
                File.Delete( fluorValuesPath );

            if ( File.Exists( ctValuesPath ) )
                File.Delete( ctValuesPath );
        }

        /// <summary>
        /// These path builders only join the folder with a fixed file name and never check that the
        /// file exists.
        /// </summary>
        public static string GetProcessedFluorValuesFilePath( string sourceDataFolderPath )
        {
            return Path.Combine( sourceDataFolderPath, "processed_fluor_values.txt" );
        }

        public static string GetProcessedCtValuesFilePath( string sourceDataFolderPath )
        {
            return Path.Combine( sourceDataFolderPath, "processed_ct_values.txt" );
        }

        public static string GetSourceDataResultsFilePath(string sourceDataFolderPath)
        {
            return Path.Combine(sourceDataFolderPath, "results.rex");
        }

        /// <summary>
        /// Maximize 
        /// </summary>
        public static void MaximizeAppWindow()
        {
            // Invoke runs the change on the UI thread and blocks until it finishes, so callers on
            // other threads can use this.
            Application.Current.Dispatcher.Invoke( new Action(() =>
            {
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
            } ), DispatcherPriority.Normal, new object[0] );
        }
        /// <summary>
        /// Make the application's window topmost
        /// </summary>
        public static void TopMostAppWindow( bool set )
        {
            // Setting maximizes the window first, in its own blocking Invoke, and then makes it
            // topmost; clearing only resets Topmost and leaves the window state alone.
            if ( set )
                MaximizeAppWindow();

            Application.Current.Dispatcher.Invoke( new Action( () =>
            {
                Application.Current.MainWindow.Topmost = set;
            } ), DispatcherPriority.Normal, new object[0] );
        }

        /// <summary>
        /// Пытаемся записать настройки вычислений в RotorGene эксперимент
        /// </summary>
        /// <param name="experiment">Rotor-Gene эксперимент</param>
        /// <param name="channelName">Имя канала</param>
        /// <param name="settings">Parameters of calculation in form of handicapped JSON</param>
        public static void ReplaceOrAddSettings(Experiment experiment, string channelName, string settings)
        {
            // When the experiment has no raw channel reference for this name, the reference is
            // built by prefixing the channel name with "Cycling A.".
            string channelRef = experiment.GetRawChannelRefByName(channelName);

            if (channelRef == null)
                channelRef = "Cycling A." + channelName;

            // Reuses the first analysis with this channel reference, or adds a new one whose ID is
            // one above the current maximum; with IDs 3 and 7 the new ID is 8, and with no
            // analyses or only null IDs, Max returns null and the ID becomes 1.
            Quantitate quantitate = (from o in experiment.Analyses where o.RawChannelRef == channelRef select o).FirstOrDefault();
            if (quantitate == null)
            {
                long? newId = (from o in experiment.Analyses select o.ID).Max();
                newId = newId.HasValue ? newId.Value + 1 : 1;

                quantitate = new Quantitate()
                {
                    RawChannelRef = channelRef, ID = newId
                };
                experiment.Analyses.Add(quantitate);
            }

            // The settings string is parsed by the CalculationSettings constructor.
            CalculationSettings.CalculationSettings calcSettings = new CalculationSettings.CalculationSettings(settings);

            //fill the channel parameters
            if (calcSettings.NormalisationSettings != null)
            {
                // All values, including InvertSignal and both thresholds, are copied only when the
                // parsed settings contain normalisation settings; otherwise the analysis keeps
                // whatever it had, and a newly added one holds just its reference and ID.
                if (quantitate.NormalisationSettings == null)
                    quantitate.NormalisationSettings = new NormalisationSettings();

                // Page and NormaliseEnabled are forced to 1 and true whatever the parsed settings
                // say.
                quantitate.Page = 1;
                quantitate.NormalisationSettings.NormaliseEnabled = true;

                quantitate.InvertSignal = calcSettings.InvertSignal;
                quantitate.LeftThreshold = calcSettings.LeftThreshold;
                quantitate.Threshold = calcSettings.Threshold;

                quantitate.NormalisationSettings.NormaliseDynamicTube = calcSettings.NormalisationSettings.NormaliseDynamicTube;
                quantitate.NormalisationSettings.NormaliseIgnoreFirst = calcSettings.NormalisationSettings.NormaliseIgnoreFirst;
                quantitate.NormalisationSettings.NormaliseMinimumReactionEfficiency = calcSettings.NormalisationSettings.NormaliseMinimumReactionEfficiency;
                quantitate.NormalisationSettings.NormaliseMinimumReactionEffOn = calcSettings.NormalisationSettings.NormaliseMinimumReactionEffOn;

                quantitate.NormalisationSettings.NormaliseNTCPercentage = calcSettings.NormalisationSettings.NormaliseNTCPercentage;
                quantitate.NormalisationSettings.NormaliseSlopeCorrection = calcSettings.NormalisationSettings.NormaliseSlopeCorrection;
            }
        }

        /// <summary>
        /// Parses the text with WPF's ColorConverter and reads the colour's ToString as #AARRGGBB,
        /// so RR, GG and BB sit at offsets 3, 5 and 7; alpha is dropped.
        /// </summary>
        public static int ConvertHexColorToRotorGeneColor( string c )
        {
            //conversion using WPF library
            ColorConverter converter = new ColorConverter();
            Color rgbColor = (Color)converter.ConvertFrom( c );
            string str = rgbColor.ToString();

            // net string must ba converted: RRGGBB -> BBGGRR (described in ManualRGQ #2.6.2)
            string output = string.Empty;
            // Digits are written in BBGGRR order, leading zero components are skipped, and a zero
            // component after a written one is padded with "00" to keep positions; "#0000FF" gives
            // "FF0000" (16711680), and "#FF0000" gives "FF" (255).
            if ( rgbColor.B != 0 )
            {
                output += str.Substring( 7, 2 );
            }

            if ( rgbColor.G != 0 )
            {
                output += str.Substring( 5, 2 );
            }
            //replace zero with "00"
            else if ( rgbColor.B != 0 )
            {
                output += "00";
            }

            if ( rgbColor.R != 0 )
            {
                output += str.Substring( 3, 2 );
            }
            //replace zero with "00"
            else if ( rgbColor.B != 0
                || rgbColor.G != 0 )
            {
                output += "00";
            }

            // Black leaves the string empty, so "0" is used so that int.Parse gets a valid number.
            if ( string.IsNullOrEmpty( output ) )
            {
                output = "0";
            }

            // The value equals B*65536 + G*256 + R, because skipped leading zeros do not change a
            // hex number.
            return int.Parse( output, System.Globalization.NumberStyles.HexNumber );
        }

        /// <summary>
        /// Fill experiment with data
        /// </summary>
        public static void FillData( Experiment exp, RunTaskInfo info )
        {
            // The rotor code is the unit index plus 2, so unit index 0 gives rotor 2.
            exp.Rotor = (int)info.UnitIndex + 2;

            // A new Samples object gets one page so Pages[0] exists; existing Samples are expected
            // to already have a first page.
            if ( exp.Samples == null )
            {
                exp.Samples = new SamplesDescription();
                exp.Samples.Pages.Add( new PageDescription() );
            }

            // The first page is rebuilt with one sample per position from 1 to TotalPositionCount;
            // a count of zero or less leaves it empty.
            exp.Samples.Pages[0].Samples.Clear();
            for ( int positionNum = 1; positionNum <= info.TotalPositionCount; positionNum++ )
            {
                // Positions without a matching point stay as unselected Empty samples named by
                // their position number.
                Sample sample = new Sample()
                {
                    ID = positionNum, Name = positionNum.ToString(), Type = E_SampleType.Empty, GivenConc = 0, Selected = false, TubePosition = positionNum, LinePattern = 0
                };

                // If several points share a position, only the first one is used.
                PointInfo pi = ( from o in info.Points
                                 where o.Position == positionNum
                                 select o ).FirstOrDefault();

                if ( pi != null )
                {
                    sample.Color = ConvertHexColorToRotorGeneColor( pi.Color );
                    sample.Selected = true;
                    sample.Name = pi.Name;

                    // Unknown and Sample points both become Sample; every other point type becomes
                    // PositiveControl.
                    if ( pi.PointType == E_PointType.Unknown )
                    {
                        sample.Type = E_SampleType.Sample;
                    }
                    else if ( pi.PointType == E_PointType.Sample )
                    {
                        sample.Type = E_SampleType.Sample;
                    }
                    else
                    {
                        sample.Type = E_SampleType.PositiveControl;
                    }
                }

                exp.Samples.Pages[0].Samples.Add( sample );
            }

            // Each calibration entry maps a channel name to a tube position; it is written to the
            // first auto-gain channel whose resolved name matches, and keys that match no channel
            // have no effect.
            foreach ( KeyValuePair<string, int> calibrationPosition in info.CalibrationPositions )
            {
                if ( exp.AutoGain == null )
                {
                    exp.AutoGain = new AutoGain();
                }

                foreach ( AutoGainChannel channel in exp.AutoGain.AutoGainChannels )
                {
                    string channelName = exp.GetChannelNameByChannelTypeRef( channel.ChannelTypeRef );

                    if ( !string.IsNullOrEmpty( channelName ) && channelName == calibrationPosition.Key )
                    {
                        channel.TubePosition = calibrationPosition.Value;
                        break;
                    }
                }
            }

            exp.Rotor = (int)info.UnitIndex + 2;
            exp.Samples.IDFormat = 0;
        }
    }
}
