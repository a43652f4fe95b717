/*
 * Edits a CFX96 analysis template that is stored as a zip archive holding a protocol file and then
 * a plate setup file. Setting FilePath unpacks both entries into temporary files. Picking a file
 * through either select command, or setting either path, repacks the archive at FilePath once both
 * paths are present. The flag set by the dialogs switches the displayed file names from archive
 * entry names to full source paths, and CanSave reports whether a name and both files are in
 * place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using CommonLib;
using DeviceDriverLib;
using Microsoft.Win32;
using Utilities.MVVM;
using ICSharpCode.SharpZipLib.Zip;

namespace Cfx96.AnalisysTemplate
{
    public class vmBioRadCfx96AnalisysTemplate : MultiViewWorkspace<viewBioRadCfx96AnalisysTemplate>, IAnalisysTemplateEdit
    {
        /// <summary>
        /// Only ever set to true, by a confirmed file dialog; once it is set, both FileName getters
        /// return full paths instead of bare names.
        /// </summary>
        private bool _needSaveFile;
        public bool NeedSaveFile
        {
            get
            {
                return _needSaveFile;
            }
        }

        /// <summary>
        /// Needs a name and both paths; after FilePath loads an archive the paths point at
        /// temporary copies, so a loaded template with a name passes.
        /// </summary>
        public bool CanSave()
        {
            return !String.IsNullOrEmpty(_name) && !String.IsNullOrEmpty(_protocolFilePath) && !String.IsNullOrEmpty(_plateSetupFilePath);
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(o => o.Name);
            }
        }

        private string _filePath;
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                // The value is stored and announced even when reading fails; a null or empty value
                // skips reading and leaves the file fields as they were.
                _filePath = value;
                if (!String.IsNullOrEmpty(_filePath))
                {
                    try
                    {
                        // Any failure while reading is swallowed, and a bad or incomplete archive
                        // leaves no file paths, so no later edit writes an earlier template into it.
                        using (var fs = File.Open(_filePath, FileMode.Open, FileAccess.Read))
                        using (var zis = new ZipInputStream(fs))
                        {
                            int count;
                            // Each Read returns bytes of the current entry only and 0 at its end,
                            // so each copy loop takes exactly one entry through this 1024-byte
                            // buffer.
                            var data = new byte[1024];
                            // The first entry is taken as the protocol and the second as the plate
                            // setup, matching the order in which PrepareAnalisysTemplateFile
                            // writes them.
                            var protocolFileEntry = zis.GetNextEntry();
                            if (protocolFileEntry != null)
                            {
                                // GetTempFileName creates an empty file, which is why
                                // FileMode.Open succeeds here.
                                var protocolFile = Path.GetTempFileName();
                                using (var fd = File.Open(protocolFile, FileMode.Open, FileAccess.Write))
                                {
                                    while ((count = zis.Read(data, 0, data.Length)) > 0)
                                    {
                                        fd.Write(data, 0, count);
                                    }
                                }
                                var platesetupFileEntry = zis.GetNextEntry();
                                {
                                    var platesetupFile = Path.GetTempFileName();

                                    using (var fd = File.Open(platesetupFile, FileMode.Open, FileAccess.Write))
                                    {
                                        while ((count = zis.Read(data, 0, data.Length)) > 0)
                                        {
                                            fd.Write(data, 0, count);
                                        }
                                    }

                                    // Fields are assigned directly rather than through the
                                    // setters, so loading neither repacks the archive nor raises
                                    // change notifications for the file properties.
                                    _protocolFilePath = protocolFile;
                                    _protocolFileName = protocolFileEntry.Name;

                                    _plateSetupFilePath = platesetupFile;
                                    _plateSetupFileName = platesetupFileEntry.Name;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        _protocolFilePath = _protocolFileName = _plateSetupFilePath = _plateSetupFileName = null;
                    }
                }
                OnPropertyChanged(o => o.FilePath);
            }
        }

        private string _protocolFileName;
        public string ProtocolFileName
        {
            get
            {
                // After a dialog pick this returns the full source path, for example
                // D:\data\run1.prcl instead of run1.prcl.
                if (_needSaveFile)
                {
                    return ProtocolFilePath;
                }
                return _protocolFileName;
            }
        }
        private string _protocolFilePath;
        public string ProtocolFilePath
        {
            get
            {
                return _protocolFilePath;
            }
            set
            {
                _protocolFilePath = value;
                // The file name becomes the archive entry name: D:\data\run1.prcl gives run1.prcl.
                // A null path gives a null name, and the archive step then returns without
                // writing.
                _protocolFileName = Path.GetFileName(_protocolFilePath);
                PrepareAnalisysTemplateFile();
                OnPropertyChanged(o => o.ProtocolFilePath);
                OnPropertyChanged(o => o.ProtocolFileName);
            }
        }

        private string _plateSetupFileName;
        public string PlateSetupFileName
        {
            get
            {
                if (_needSaveFile)
                {
                    return PlateSetupFilePath;
                }
                return _plateSetupFileName;
            }
        }
        private string _plateSetupFilePath;
        public string PlateSetupFilePath
        {
            get
            {
                return _plateSetupFilePath;
            }
            set
            {
                _plateSetupFilePath = value;
                // The same steps as ProtocolFilePath: the file name becomes the plate setup entry
                // name, and the archive is rebuilt once both paths are set.
                _plateSetupFileName = Path.GetFileName(_plateSetupFilePath);
                PrepareAnalisysTemplateFile();
                OnPropertyChanged(o => o.PlateSetupFilePath);
                OnPropertyChanged(o => o.PlateSetupFileName);
            }
        }

        /// <summary>
        /// Writes only when both source paths are known. Without a FilePath a new temporary file is
        /// used, assigned to _filePath with no FilePath change notification.
        /// </summary>
        private void PrepareAnalisysTemplateFile()
        {
            if (String.IsNullOrEmpty(_plateSetupFilePath) || String.IsNullOrEmpty(_protocolFilePath))
            {
                return;
            }
            if (String.IsNullOrEmpty(_filePath))
            {
                _filePath = Path.GetTempFileName();
            }
            // FileMode.OpenOrCreate does not truncate, so deleting first stops bytes of a longer
            // earlier archive from remaining after the new one.
            if (File.Exists(_filePath))
            {
                File.Delete(_filePath);
            }
            using (var fsSave = File.Open(_filePath, FileMode.OpenOrCreate, FileAccess.Write))
            using (var zos = new ZipOutputStream(fsSave))
            {
                int count;
                var data = new byte[1024];
                
                // The entry order must stay protocol then plate setup, because the FilePath setter
                // reads them back by position.
                var protocolEntry = new ZipEntry(_protocolFileName);
                zos.PutNextEntry(protocolEntry);
                using (var fs = File.Open(_protocolFilePath, FileMode.Open, FileAccess.Read))
                {
                    while ((count = fs.Read(data, 0, data.Length)) > 0)
                    {
                        zos.Write(data, 0, count);
                    }
                }
                zos.CloseEntry();

                var platesetupEntry = new ZipEntry(_plateSetupFileName);
                zos.PutNextEntry(platesetupEntry);
                using (var fs = File.Open(_plateSetupFilePath, FileMode.Open, FileAccess.Read))
                {
                    while ((count = fs.Read(data, 0, data.Length)) > 0)
                    {
                        zos.Write(data, 0, count);
                    }
                }
                zos.CloseEntry();
            }
        }

        public ObjectRelayCommand GenerateNameCommand
        {
            // A new command object is built on each read of this property.
            get { return new ObjectRelayCommand(OnGenerateNameExecute, OnGenerateNameCanExecute); }
        }

        protected void OnGenerateNameExecute(object obj)
        {
            try
            {
                // The name is the protocol file name without its extension: D:\data\run1.prcl
                // gives run1.
                this.Name = Path.GetFileNameWithoutExtension(this.ProtocolFilePath);
            }
            catch (Exception ex)
            {
                // Errors are passed to a new UnknownException instead of being rethrown.
                var error = new UnknownException(ex);
            }
        }
        protected bool OnGenerateNameCanExecute(object obj)
        {
            // Enabled only while a protocol path is set.
            return !String.IsNullOrEmpty(this.ProtocolFilePath);
        }

        public ObjectRelayCommand SelectProtocolFileCommand
        {
            get { return new ObjectRelayCommand(OnSelectProtocolFileExecute); }
        }

        protected void OnSelectProtocolFileExecute(object obj)
        {
            try
            {
                var dlg = new OpenFileDialog();
                dlg.Filter = "Файлы Bio-Rad Protocol|*.prcl";
                var dialogResult = dlg.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // The flag is set before the setter, so the setter's ProtocolFileName
                    // notification already reflects the full path.
                    _needSaveFile = true;
                    this.ProtocolFilePath = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                var error = new UnknownException(ex);
            }
        }
        public ObjectRelayCommand SelectPlateSetupFileCommand
        {
            get { return new ObjectRelayCommand(OnSelectPlateSetupFileExecute); }
        }

        protected void OnSelectPlateSetupFileExecute(object obj)
        {
            try
            {
                var dlg = new OpenFileDialog();
                dlg.Filter = "Файлы Bio-Rad Plate Setup|*.pltd";
                var dialogResult = dlg.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // As with the protocol dialog, setting the flag first makes PlateSetupFileName
                    // report the full path.
                    _needSaveFile = true;
                    this.PlateSetupFilePath = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                var error = new UnknownException(ex);
            }
        }
    }
}
