// Stand-in for the maker's Zalvario.Common.WPF library (not served by any registry): the program's dialogs, as WinForms dialogs.
using System;
using System.Windows.Forms;

namespace Zalvario.Common.WPF.DialogService
{
    /// <summary>
    /// Asks the user for a file name, a folder or a Yes/No answer, and hands the answer on.
    /// </summary>
    public class DialogService
    {
        /// <summary>
        /// Shows a save-file dialog.
        /// </summary>
        public virtual void GetFileName(string title, Action<string> onSelected, Action onCancelled, string defaultFileName, string filter)
        {
            using (var dialog = new SaveFileDialog { Title = title, FileName = defaultFileName, Filter = filter })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    onSelected(dialog.FileName);
                else
                    onCancelled();
            }
        }

        /// <summary>
        /// Shows a folder dialog.
        /// </summary>
        public virtual void GetFolderName(string title, Action<string> onSelected, Action onCancelled, string initialFolder)
        {
            using (var dialog = new FolderBrowserDialog { Description = title, SelectedPath = initialFolder })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    onSelected(dialog.SelectedPath);
                else
                    onCancelled();
            }
        }

        /// <summary>
        /// Shows a Yes/No message box.
        /// </summary>
        public virtual void Show(string caption, string message, Action<DialogResult> reply)
        {
            reply(MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question));
        }
    }

    /// <summary>
    /// Shows errors to the user.
    /// </summary>
    public class Alerter
    {
        /// <summary>
        /// Shows the exception's message in an error box.
        /// </summary>
        public virtual void ReportException(Exception exception)
        {
            MessageBox.Show(exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
