using System.IO;
using Torratra.DataTypes;
using Torratra.Helpers;
using Torratra.Records;

namespace Torratra.ViewModels
{
    /// <summary>
    /// Opens spectrum files (.rmn, .spc, .txt, .csv, .lib, .lrm) into the spectra workspaces.
    /// </summary>
    public class RecordsViewModel : ViewModelBase
    {
        private readonly RecordHandler _recordHandler = new RecordHandler();

        public RecordsViewModel()
        {
            LoadFileCommand = new RelayCommand<object>(LoadFile);
            LoadFileIntoGroupCommand = new RelayCommand<object>(LoadFileIntoGroup);
        }

        /// <summary>
        /// Gets the command that asks for files and adds each, as a group named after it, to the workspace it is given
        /// (a <see cref="SpectrumViewModel" />).
        /// </summary>
        public RelayCommand<object> LoadFileCommand { get; private set; }

        /// <summary>
        /// Gets the command that asks for files and adds their spectra to the group it is given (a
        /// <see cref="SpectrumGroup" />).
        /// </summary>
        public RelayCommand<object> LoadFileIntoGroupCommand { get; private set; }

        private void LoadFile(object param)
        {
            // Any parameter that is not a SpectrumViewModel is ignored.
            var workspace = param as SpectrumViewModel;
            if (workspace == null)
            {
                return;
            }

            // Each chosen file becomes its own new group, named after the file without its
            // extension.
            foreach (var path in _recordHandler.OpenFileDialog(true))
            {
                var group = new SpectrumGroup(-1, Path.GetFileNameWithoutExtension(path), path, true, true);
                // The group is filled before it is added to the workspace.
                AddSpectra(group, path);
                workspace.AddChild(group);
            }
        }

        private void LoadFileIntoGroup(object param)
        {
            var group = param as SpectrumGroup;
            if (group == null)
            {
                return;
            }

            foreach (var path in _recordHandler.OpenFileDialog(true))
            {
                AddSpectra(group, path);
                // Modified is set once per file added, so the group is flagged only when at least
                // one file was chosen.
                group.Modified = true;
            }
        }

        /// <summary>
        /// One handler instance serves both commands, so LoadedRmn has to be read straight after
        /// LoadRmnFile for the same path.
        /// </summary>
        private void AddSpectra(SpectrumGroup group, string path)
        {
            _recordHandler.LoadRmnFile(path);
            _recordHandler.LoadedRmn.ForEach(group.AddChild);
        }
    }
}
