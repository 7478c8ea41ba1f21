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

        /// <summary>
        /// Runs the path check once the view is loaded: missing folders are created and the wizard
        /// moves on to the licence; otherwise the user decides whether to continue.
        /// </summary>
        public CheckInstallationPaths()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(CheckInstallationPaths));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is CheckInstallationPathsViewModel vm)
                {
                    var tryCreateInstallationPaths = false;
                    // Item1 means folders are missing, Item2 blocks the install, Item3 lists the
                    // folders and Item4 holds the message for the user.
                    var checkPaths = await vm.CheckInstallationPaths();

                    if (checkPaths.Item1)
                    {
                        var (item1, item2) = await vm.CreateInstallationPaths(checkPaths.Item3);
                        // Set before the result is known, so a failed attempt is not repeated if
                        // the user continues anyway.
                        tryCreateInstallationPaths = true;
                        if (item1)
                        {
                            App.NavigateTo<LicenceViewModel>();
                            return;
                        }
                        // A single folder gets the singular wording. The message names the failed
                        // folders returned in item2.
                        checkPaths.Item4 = item2.Count == 1 ? Uebersetzung.FormatTT("Fehler beim anlegen des Verzeichnisses: {0}", item2.First()) : Uebersetzung.FormatTT("Fehler beim anlegen der Verzeichnisse: {0}", string.Join(", ", item2));
                    }

                    // A blocking problem is only shown and never offered to the user for override;
                    // the wizard returns to the options page.
                    if (checkPaths.Item2)
                    {
                        await vm.ShowInstallationNotPossible(checkPaths.Item4);
                        App.NavigateTo<InstallationOptionsViewModel>();
                        return;
                    }

                    var message = checkPaths.Item4 + "\r\n" + Uebersetzung.TT("Soll die Installation trotzdem ausgeführt werden?");

                    if (await vm.AskUserIfInstallationInSpiteOfErrors(message) == MessageBoxResult.Yes)
                    {
                        // Folder creation runs at most once per load; a second attempt would only
                        // fail again the same way.
                        if (!tryCreateInstallationPaths)
                        {
                            await vm.CreateInstallationPaths(checkPaths.Item3);
                        }
                        App.NavigateTo<LicenceViewModel>();
                        return;
                    }

                    // Any answer other than Yes, including closing the box, leads back to the
                    // options.
                    App.NavigateTo<InstallationOptionsViewModel>();
                }
            };
        }
    }
}
