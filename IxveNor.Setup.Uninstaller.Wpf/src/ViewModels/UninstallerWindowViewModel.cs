/*
 * Backs the uninstaller's main window. It holds the view model currently shown, a flag for whether
 * the app may close, and the list of display languages. The constructor reads the setup
 * configuration once to set the execution directory, the branding logo and the company name.
 * CreateKontakt fills a text block with contact details through IContactFactory. OnLanguageChanged
 * passes a new language first to App and then to the current page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using Microsoft.Extensions.Logging;

using IxveNor.Setup.Controls.Factory.Interfaces;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Translation;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class UninstallerWindowViewModel : BaseInstallerViewModel
    {
        private BaseViewModel _currentViewModel = null!;

        public List<DisplayLanguage> AvailableLanguages { get; set; } = null!;

        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }

        private IContactFactory ContactFactory { get; }

        public UninstallerWindowViewModel(
            ILogger logger,
            IUninstallRuntimeConfiguration uninstallRuntimeConfiguration,
            IContactFactory contactFactory,
            IFileSystemManager fileSystemManager)
            : base(logger)
        {
            RuntimeConfiguration = uninstallRuntimeConfiguration;
            ContactFactory = contactFactory;

            InstallerSetup setupConfiguration = RuntimeConfiguration.GetSetupConfiguration();

            // This path is built before CompanyName is replaced below, so the folder name uses the
            // company name that Branding held on entry, placed under the local application data
            // folder.
            ExecutionDirectory = fileSystemManager
                .GetSpecialFolderPath(Environment.SpecialFolder.LocalApplicationData)
                .Combine(Branding.CompanyName + "_Uninstaller");

            SetBrandingLogo(setupConfiguration);

            // An empty or missing CompanyName in the setup configuration keeps the existing
            // branding value.
            if (!string.IsNullOrEmpty(setupConfiguration.CompanyName))
            {
                Branding.CompanyName = setupConfiguration.CompanyName;
            }
        }

        public BaseViewModel CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                _currentViewModel = value;
                OnPropertyChanged();
            }
        }

        private bool _canCloseApp = true;

        public bool CanCloseApp
        {
            get => _canCloseApp;
            set
            {
                _canCloseApp = value;

                OnPropertyChanged();
            }
        }

        public void CreateKontakt(TextBlock kontaktTextBlock)
        {
            InstallerSetup setupConfiguration = RuntimeConfiguration.GetSetupConfiguration();
            var icons = RuntimeConfiguration.GetIcons();

            // The contact content comes from the sidebar part of the setup's language settings,
            // together with the configured icons.
            ContactFactory.CreateContact(kontaktTextBlock, setupConfiguration.LanguageSettings.Sidebar, icons);
        }

        public void OnLanguageChanged(string languageToken)
        {
            // App receives the language token first, and only then does the current page refresh
            // its texts. A null CurrentViewModel is skipped.
            App.OnLanguageChanged(languageToken);

            CurrentViewModel?.OnLanguageChanged();
        }
    }
}
