// Stand-in for the WindowsAPICodePack folder picker (Microsoft.WindowsAPICodePack.Dialogs), which
// NuGet does not serve here. It holds only the members ViewModel.SaveFiles uses and hands the
// picking to System.Windows.Forms.FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public bool IsFolderPicker { get; set; }

        public string Title
        {
            get => dialog.Description;
            set => dialog.Description = value;
        }

        // FolderBrowserDialog keeps no last folder of its own; the setting is accepted as it is.
        public bool RestoreDirectory { get; set; }

        public string FileName => dialog.SelectedPath;

        public CommonFileDialogResult ShowDialog()
        {
            return dialog.ShowDialog() == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose()
        {
            dialog.Dispose();
        }
    }
}
