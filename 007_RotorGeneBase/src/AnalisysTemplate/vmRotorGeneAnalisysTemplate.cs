using System;
using System.IO;
using CommonLib;
using DeviceDriverLib;
using Microsoft.Win32;
using Utilities.MVVM;

namespace RotorGeneBase.AnalisysTemplate
{
    /// <summary>
    /// Edits an analysis template: one Rotor-Gene template file (.ret) at FilePath.
    /// </summary>
    public class vmRotorGeneAnalisysTemplate : MultiViewWorkspace<viewRotorGeneAnalisysTemplate>, IAnalisysTemplateEdit
    {
        /// <summary>
        /// Set only when the user picks a file through a dialog; nothing here resets it.
        /// </summary>
        private bool _needSaveFile;
        public bool NeedSaveFile
        {
            get
            {
                return _needSaveFile;
            }
        }

        public bool CanSave()
        {
            return !String.IsNullOrEmpty(_name) && !String.IsNullOrEmpty(_filePath);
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
                _filePath = value;
                OnPropertyChanged(o => o.FilePath);
                OnPropertyChanged(o => o.FileName);
            }
        }

        /// <summary>
        /// After a dialog pick, the full local path is shown instead of the bare file name.
        /// </summary>
        public string FileName
        {
            get
            {
                return _needSaveFile ? _filePath : Path.GetFileName(_filePath ?? "");
            }
        }

        public ObjectRelayCommand SelectFileCommand
        {
            get { return new ObjectRelayCommand(OnSelectFileExecute); }
        }

        protected void OnSelectFileExecute(object obj)
        {
            try
            {
                var dlg = new OpenFileDialog();
                dlg.Filter = "Файлы шаблонов Rotor-Gene|*.ret";
                var dialogResult = dlg.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    _needSaveFile = true;
                    this.FilePath = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                new UnknownException(ex);
            }
        }
    }
}
