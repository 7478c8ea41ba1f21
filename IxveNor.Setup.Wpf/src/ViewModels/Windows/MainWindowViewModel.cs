/*
 * Holds the main window's state: it picks the first page, exposes the current page view model, and
 * publishes version, build, language and branding values read from the setup configuration.
 * Navigation goes through CurrentViewModel, which notifies bindings and then reports the old and
 * new page through ViewModelChanged. A language switch is passed first to the app and then to the
 * current page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Factory.Interfaces;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.ViewModels.Windows;

public class MainWindowViewModel : BaseInstallerViewModel
{
    private BaseViewModel? _currentPageViewModel;

    public List<DisplayLanguage> AvailableLanguages { get; }
    /// <summary>
    /// Assigning this property directly raises no change notification; SetCanCloseApp does.
    /// </summary>
    public bool CanCloseApp { get; set; } = true;

    public Action<BaseViewModel?, BaseViewModel?>? ViewModelChanged;
    
    private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
    private IContactFactory ContactFactory { get; }

    public void SetCanCloseApp(bool canCloseApp)
    {
        CanCloseApp = canCloseApp;
        OnPropertyChanged(nameof(CanCloseApp));
    }
    
    public BaseViewModel? CurrentViewModel
    {
        get => _currentPageViewModel;
        set
        {
            // Assigning the page that is already current does nothing, so neither notification nor
            // ViewModelChanged fires.
            if (_currentPageViewModel != value)
            {
                var oldViewModel = _currentPageViewModel;
                _currentPageViewModel = value;
                OnPropertyChanged();
                ViewModelChanged?.Invoke(oldViewModel, value);
            }
        }
    }

    public void CreateKontakt(TextBlock kontaktTextBlock)
    {
        var setupConfig = RuntimeConfiguration.GetSetupConfiguration();

        var icons = RuntimeConfiguration.GetIcons();
        ContactFactory.CreateContact(kontaktTextBlock, setupConfig.LanguageSettings.Sidebar, icons);
    }

    public void OnLanguageChanged(string languageToken)
    {
        Logger.LogDebug("Sprache geändert auf: {languageToken}", languageToken);

        // The app-wide switch runs before the current page is told, so the page reacts after the
        // app has changed.
        App.OnLanguageChanged(languageToken);
        CurrentViewModel?.OnLanguageChanged();
    }

    public MainWindowViewModel(ILogger logger, ISetupRuntimeConfiguration configuration, IContactFactory contactFactory, List<DisplayLanguage> availableLanguages) : base(logger)
    {
        // A non-blank automatic install path or the ini-file flag skips the start page and opens
        // the installation process directly. This assignment happens inside the constructor,
        // before any handler can be attached, so ViewModelChanged reports nothing for it.
        if (!string.IsNullOrWhiteSpace(configuration.GetStartparameter().AutomaticInstallationInstallPath)
         || configuration.GetStartparameter().AutomaticInstallWithIniFile)
        {
            CurrentViewModel = App.Resolve<InstallationProcessViewModel>();
        }
        else
        {
            CurrentViewModel = App.Resolve<StartPageViewModel>();
        }

        var setupConfig = configuration.GetSetupConfiguration();

        Versionnumber = setupConfig.Version.ToShortString();
        ShowBuildNumber = setupConfig.ShowBuildNumber;
        Buildnumber = setupConfig.Version.Revision.ToString();
        SetupLanguageVersion = setupConfig.LanguageSettings.Kuerzel;

        RuntimeConfiguration = configuration;
        ContactFactory = contactFactory;
        AvailableLanguages = availableLanguages;

        SetupArt = setupConfig.VariantName;
        ShowBrandingLogo = false;

        SetBrandingLogo(setupConfig);
        
        // An empty company name keeps whatever Branding value was already set.
        if (!string.IsNullOrEmpty(setupConfig.CompanyName))
        {
            Branding.CompanyName = setupConfig.CompanyName;
        }
    }
}
