/*
 * Builds a licence-consent sentence for a setup page as a vertical WrapPanel of text blocks, with
 * underlined links that either show the setup's own licence text in a message box or open a
 * selected external product's licence file. The sentence comes from a translated template in which
 * marker strings are put in for the link words and then split on, so the pieces around each marker
 * become plain text blocks. OnLanguageChanged clears the panel and rebuilds it. The forward
 * command picks the next page from the configured database product and whether its standard SQL
 * password meets the requirements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using IxveNor.Setup.Controls;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.Extensions;
using IxveNor.Setup.Wpf.Manager;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML;
using System.Windows;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class LicenceViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        private ILogger Logger { get; }

        private IExternProgramsManager ExternProgramsManager { get; }

        private IRuntimeInformations RuntimeInformations { get; }

        private IFileSystemManager FileSystemManager { get; }

        private IMessageBoxManager MessageBoxManager { get; }

        /// <summary>
        /// LoadLicenceText only appends children, so a second call without clearing the panel first
        /// would show the sentence twice.
        /// </summary>
        public WrapPanel LicenceText { get; private set; } = new WrapPanel
        {
            Orientation = Orientation.Vertical
        };

        public LicenceViewModel(IAppManager appManager, ILogger logger,
            ISetupRuntimeConfiguration configuration,
            IExternProgramsManager externProgramsManager,
            IRuntimeInformations runtimeInformations,
            IFileSystemManager fileSystemManager, IMessageBoxManager messageBoxManager)
        {
            RuntimeConfiguration = configuration;
            Logger = logger;
            ExternProgramsManager = externProgramsManager;
            RuntimeInformations = runtimeInformations;
            FileSystemManager = fileSystemManager;
            MessageBoxManager = messageBoxManager;

            BackToOptions = new RelayCommand(o =>
            {
                appManager.NavigateTo<ProgramSelectorViewModel>();
            });
            // Routing: if no database name is configured, or that product is not among the
            // selected external products, the SQL password check is skipped.
            GoToNextStep = new RelayCommand(async o =>
            {
                string dbProduct = RuntimeConfiguration.GetSetupConfiguration().DatabaseSettings?.Name;
                if (dbProduct == null)
                {
                    appManager.NavigateTo<CheckOpenProcessesViewModel>();
                    return;
                }

                ExternProduct dbFound = RuntimeConfiguration
                    .GetSelectedExternProducts()
                    .FirstOrDefault(x => x.Name == dbProduct);

                if (dbFound == null)
                {
                    appManager.NavigateTo<CheckOpenProcessesViewModel>();
                    return;
                }

                // The configured standard password is checked only when the database product is
                // actually being installed; a failing password sends the user to the page that
                // changes it.
                if (!(await ExternProgramsManager.SqlPasswordMetRequirments(RuntimeConfiguration
                    .GetSetupConfiguration().DatabaseSettings.StandardPassword)))
                {
                    appManager.NavigateTo<ChangeSqlPasswordViewModel>();
                    return;
                }

                appManager.NavigateTo<CheckOpenProcessesViewModel>();
            });
        }

        /// <summary>
        /// The method is async void because it overrides a void method. Clearing comes before
        /// reloading because the load appends to the existing children.
        /// </summary>
        public override async void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            LicenceText.Children.Clear();
            await LoadLicenceText();
        }

        public async Task<bool> LoadLicenceText()
        {
            InstallerSetup setupConfiguration = RuntimeConfiguration.GetSetupConfiguration();
            string companyName = setupConfiguration.LanguageSettings.AlternativeCompanyName;

            // When no alternative name is set, the text of the first sidebar line is used instead,
            // or an empty string if the sidebar has no lines.
            if (string.IsNullOrEmpty(companyName))
            {
                companyName = setupConfiguration.LanguageSettings.Sidebar.Lines
                    .FirstOrDefault()?.Text ?? string.Empty;
            }

            string kuerzel = setupConfiguration.LanguageSettings.Kuerzel;
            string cultureName = RuntimeInformations.GetLocalizationName();

            // This query runs lazily, so each Any() call and the later click handler evaluate
            // GetSelectedExternProducts again.
            IEnumerable<ExternProduct> externProductsWithLicence =
                RuntimeConfiguration.GetSelectedExternProducts().Where(x =>
                    !string.IsNullOrEmpty(x.LicenceFilePath?.NormalizedPath));

            // Each product contributes its display name for the current culture, or an empty
            // string when none matches; the names are joined with commas into placeholder {3}.
            IEnumerable<string> fLinks = externProductsWithLicence.Select(x =>
                (x.DisplayNames.FirstOrDefault(y => y.Key == cultureName)?.Value) ?? string.Empty);

            string[] sliceText;
            if (externProductsWithLicence.Any())
            {
                // Placeholders {1} and {2} receive the marker strings SLLINK and FLINK, so the
                // link positions survive translation. For example, "… mit den SLLINK der X sowie
                // mit den FLINK von Y einverstanden." splits on SLLINK into the text before the
                // first link and a remainder that still holds FLINK.
                sliceText = Uebersetzung.FormatTT(
                        "Indem Sie fortfahren, erklären Sie sich mit den {1} der {0} sowie mit den {2} von {3} einverstanden.",
                        companyName, "SLLINK", "FLINK", string.Join(",", fLinks))
                    .Split(new[] { "SLLINK" }, StringSplitOptions.None);
            }
            else
            {
                sliceText = Uebersetzung.FormatTT(
                        "Indem Sie fortfahren, erklären Sie sich mit den {1} der {0} einverstanden.", companyName, "SLLINK")
                    .Split(new[] { "SLLINK" }, StringSplitOptions.None);
            }

            // Without a marker, Split returns a single element, so first and last are the same
            // string.
            string first = sliceText.First().Trim();
            string last = sliceText.Last().Trim();

            LicenceText.Children.Add(new TextBlock { Text = first });

            // The same theme brush is used for the underline pen and the text colour, so both
            // links match the app colour.
            System.Windows.Media.SolidColorBrush br = ThemableApplication.GetBrush(ThemeBrush.App);
            TextBlock textBlock = new TextBlock { Text = Uebersetzung.TT("Lizenz- und Nutzungsbedingungen") };

            textBlock.TextDecorations = new TextDecorationCollection(new List<TextDecoration>
            {
                new TextDecoration(TextDecorationLocation.Underline, new System.Windows.Media.Pen(br, 1d), 0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended)
            });
            textBlock.Foreground = br;
            textBlock.Cursor = Cursors.Hand;

            // The handler keeps kuerzel and cultureName from when the panel was built and reads
            // the file again on every click. The text is split on CRLF so the message box gets one
            // entry per line.
            textBlock.MouseLeftButtonDown += async (s, e) =>
            {
                string caption = Uebersetzung.TT("Lizenz- und Nutzungsbedingungen IxveNor-Software");
                string licence = await ReadLicenseFile(kuerzel, cultureName);

                await MessageBoxManager.ShowMultiLineMessage(licence.Split(new[] { "\r\n" },
                    StringSplitOptions.None), caption, null);
            };
            LicenceText.Children.Add(textBlock);

            if (!externProductsWithLicence.Any())
            {
                LicenceText.Children.Add(new TextBlock { Text = last });
                return true;
            }

            // The remainder is split again, this time on FLINK. For " der X sowie mit den FLINK
            // von Y einverstanden.", first becomes "der X sowie mit den" and last becomes "von Y
            // einverstanden.".
            sliceText = last.Split(new[] { "FLINK" }, StringSplitOptions.None);
            first = sliceText.First().Trim();
            last = sliceText.Last().Trim();

            // Handle FLink on the very end
            if (first == last)
            {
                // Equal halves occur when FLINK is missing and Split returns one piece. Clearing
                // last stops that piece from being added both before and after the link.
                last = string.Empty;
            }

            LicenceText.Children.Add(new TextBlock { Text = first });

            textBlock = new TextBlock { Text = Uebersetzung.TT("Lizenzbedingungen") };
            textBlock.TextDecorations = new TextDecorationCollection(new List<TextDecoration>
            {
                new TextDecoration(TextDecorationLocation.Underline, new System.Windows.Media.Pen(br, 1d), 0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended)
            });
            textBlock.Foreground = br;
            textBlock.Cursor = Cursors.Hand;

            textBlock.MouseLeftButtonDown += (s, e) =>
            {
                // Only the first product with a licence file is opened. Its path is resolved under
                // the "Required" folder of the executing directory, and nothing happens if the
                // file does not exist.
                IComparablePath file = new ComparablePath()
                    .Combine(RuntimeInformations.GetExecutingDirectory().ToString(), "Required",
                        externProductsWithLicence.FirstOrDefault().LicenceFilePath?.NormalizedPath);
                if (!FileSystemManager.PathExists(file))
                {
                    return;
                }

                ExternProgramsManager.OpenFile(file);
            };
            LicenceText.Children.Add(textBlock);

            if (!string.IsNullOrEmpty(last))
            {
                LicenceText.Children.Add(new TextBlock { Text = last });
            }

            // Raised after all children are added, so a binding refresh sees the finished panel.
            OnPropertyChanged("LicenceText");

            // All work above runs synchronously on the caller; the yield only makes the returned
            // task finish asynchronously. The method returns true on both of its paths.
            await Task.Yield();
            return true;
        }

        public ICommand BackToOptions { get; }

        public ICommand GoToNextStep { get; }

        /// <summary>
        /// Builds a relative "Required" path, unlike the product-licence handler, which starts from
        /// the executing directory.
        /// </summary>
        private async Task<string> ReadLicenseFile(string languageKey, string culture)
        {
            // Only the language part of the culture name is used: "en-US" becomes "en".
            string fileName = culture.Split('-')[0];

            if (languageKey != "D")
            {
                // Any key other than "D" is appended; for example "en-US" with key "X" gives
                // "en_X.txt", while key "D" gives "en.txt".
                fileName += $"_{languageKey}";
            }

            IComparablePath file = new ComparablePath("Required")
                .Combine($"{fileName}.txt");

            if (!FileSystemManager.FileExists(file))
            {
                // If the culture-specific file does not exist, de.txt is used instead.
                file = new ComparablePath("Required")
                    .Combine("de.txt");
            }

            return await FileSystemManager.ReadFile(file);
        }
    }
}
