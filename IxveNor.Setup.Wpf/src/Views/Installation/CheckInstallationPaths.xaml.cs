/*
 * Decides, once the view has loaded, whether setup may go on to the licence page after checking
 * the installation folders. The view model checks the paths. When no error is found, it tries to
 * create them and moves on if that works; otherwise the failed folders become the error text. An
 * error that prevents installation shows a notice and returns the user to the options page. Any
 * other error lets the user choose to continue anyway or go back.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation
{

    /// <summary>
    /// Interaction logic for CheckInstallationPaths.xaml
    /// </summary>
    public partial class CheckInstallationPaths : UserControl
    {

        public CheckInstallationPaths()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(CheckInstallationPaths));
            InitializeComponent();
            // The handler does nothing unless the DataContext is a
            // CheckInstallationPathsViewModel, so no check or navigation happens without it.
            Loaded += async (s, e) =>
            {
                if (DataContext is CheckInstallationPathsViewModel vm)
                {
                    var tryCreateInstallationPaths = false;
                    var checkPaths = await vm.CheckInstallationPaths();

                    if (checkPaths.NoErrorFound)
                    {
                        var (success, errorPaths) = await vm.CreateInstallationPaths(checkPaths.CreateInstallationPaths);
                        // Records that creation was already attempted, so the yes-branch below
                        // does not run it a second time.
                        tryCreateInstallationPaths = true;
                        if (success)
                        {
                            App.NavigateTo<LicenceViewModel>();
                            return;
                        }
                        // A single folder gets the singular wording. The message names the failed
                        // folders.
                        checkPaths.Error = errorPaths.Count == 1 ? Uebersetzung.FormatTT("Fehler beim anlegen des Verzeichnisses: {0}", errorPaths.First()) : Uebersetzung.FormatTT("Fehler beim anlegen der Verzeichnisse: {0}", string.Join(", ", errorPaths));
                    }

                    // Also reached after a failed creation above, with the list of failed folders
                    // as the error text.
                    if (checkPaths.ErrorPreventsInstallation)
                    {
                        await vm.ShowInstallationNotPossible(checkPaths.Error);
                        App.NavigateTo<InstallationOptionsViewModel>();
                        return;
                    }

                    // The prompt is the error text, a line break, then the translated question
                    // asking whether to install anyway.
                    var message = checkPaths.Error + "\r\n" + Uebersetzung.TT("Soll die Installation trotzdem ausgeführt werden?");

                    if (await vm.AskUserIfInstallationInSpiteOfErrors(message) == MessageBoxResult.Yes)
                    {
                        if (!tryCreateInstallationPaths)
                        {
                            // The result of this creation is not inspected; navigation to the
                            // licence page follows either way.
                            await vm.CreateInstallationPaths(checkPaths.CreateInstallationPaths);
                        }
                        App.NavigateTo<LicenceViewModel>();
                        return;
                    }

                    App.NavigateTo<InstallationOptionsViewModel>();
                }
            };
        }
    }
}
