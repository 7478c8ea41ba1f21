/*
 * Holds one editable installation target directory for the setup view. The Path setter normalizes
 * the value to end with exactly one backslash and raises PathChanged on every assignment.
 * SelectPath opens a folder dialog and writes the chosen folder through that setter. IsMainPath
 * marks the entry without a variable name.
 */
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Translation;
using System.Windows.Input;
using System.Windows.Forms;
using System;

namespace IxveNor.Setup.Wpf.ViewModels.Controls
{
    public class InstallationPathViewModel : BaseViewModel, IInstallationPath
    {
        public event EventHandler PathChanged;

        public string Title { get; set; }

        public bool IsVisible { get; set; }

        private string InternPath { get; set; }

        public string Path
        {
            get => InternPath;
            set
            {
                InternPath = value;
                // Two trailing backslashes, other than a bare "\\", are trimmed completely:
                // "C:\App\\" becomes "C:\App" before the next step adds one back.
                if (!string.IsNullOrEmpty(InternPath) && (InternPath.EndsWith(@"\\")) && InternPath != @"\\")
                {
                    InternPath = InternPath.TrimEnd('\\');
                }

                // Ensures a single trailing separator, e.g. "C:\App" becomes "C:\App\"; null or
                // empty stays untouched.
                if (!string.IsNullOrEmpty(InternPath) && !InternPath.EndsWith("\\"))
                {
                    InternPath += "\\";
                }

                // Fires even when the value did not change and for null or empty input.
                PathChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ICommand SelectPath { get; set; }

        public bool IsStatic { get; set; }

        public string VariableName { get; set; }

        /// <summary>
        /// True when VariableName is null, empty or whitespace.
        /// </summary>
        public bool IsMainPath => string.IsNullOrWhiteSpace(VariableName);

        public string IsStaticText => Uebersetzung.TT("Beim Update einer bestehenden Installation ist das Zielverzeichnis nicht änderbar. Um eine weitere Installation in ein anderes Verzeichnis vorzunehmen, klicken Sie bitte „Andere Installation wählen/hinzufügen“ auf der Startseite des Setups und anschließend auf „Installation hinzufügen“.");

        public string DisplayName { get; set; }

        public string ProductName { get; set; }

        public InstallationPathViewModel()
        {
            // Only a confirmed dialog changes Path; a cancelled one leaves it as it was.
            SelectPath = new RelayCommand(o =>
            {
                var folderBrowserDialog = new FolderBrowserDialog();
                if(folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    // The setter already raises PathChanged, so listeners see it once from the
                    // setter and once from the next line; OnPropertyChanged is raised here because
                    // the setter itself does not notify bindings.
                    Path = folderBrowserDialog.SelectedPath;
                    PathChanged?.Invoke(this, EventArgs.Empty);
                    OnPropertyChanged(nameof(Path));
                }
            });
        }
    }
}
