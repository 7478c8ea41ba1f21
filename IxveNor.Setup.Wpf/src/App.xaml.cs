using IxveNor.Setup.Controls.Factory;
using IxveNor.Setup.Controls.Factory.Interfaces;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.MessageBox;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Manager.IO;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.Models;
using IxveNor.Setup.Wpf.ViewModels.Pages;
using IxveNor.Setup.Wpf.ViewModels.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

namespace IxveNor.Setup.Wpf;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App
{
    private static IServiceProvider ServiceProvider { get; set; } = null!;

    private static MainWindowViewModel MainWindowViewModel { get; set; } = null!;

    private static int navigationCount;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // German is the language of the texts; the provider must be built before
        // MainWindowViewModel is created, because its constructor resolves the first page.
        OnLanguageChanged("de-DE");
        var services = new ServiceCollection();
        ConfigureServices(services);
        ServiceProvider = services.BuildServiceProvider();

        MainWindowViewModel = Resolve<MainWindowViewModel>();
        new MainWindow { DataContext = MainWindowViewModel }.Show();
    }

    private static void ConfigureServices(IServiceCollection services)
    {
        // The log starts in the temporary folder; the installation moves it into its own folder.
        var logger = new InstallerLogger(new ComparablePath(Path.Combine(Path.GetTempPath(), "IxveNor", "Setup")));
        services.AddSingleton<ILogger>(logger);
        services.AddSingleton<IUserProtocollLogger>(logger);
        services.AddSingleton<IAppManager, AppManager>();
        services.AddSingleton<IRuntimeInformations, RuntimeInformations>();
        services.AddSingleton<ISetupRuntimeConfiguration, SetupRuntimeConfiguration>();
        services.AddSingleton<IRuntimeConfiguration>(provider => provider.GetRequiredService<ISetupRuntimeConfiguration>());
        services.AddSingleton<IFileSystemManager, FileSystemManager>();
        services.AddSingleton<IMessageBoxManager, MessageBoxManager>();
        services.AddSingleton<IExternProgramsManager, ExternProgramsManager>();
        services.AddSingleton<IOpenProcessesManager, OpenProcessesManager>();
        services.AddSingleton<IInstallationManager, InstallationManager>();
        services.AddSingleton<IInstallationLiteDbManager, InstallationLiteDbManager>();
        services.AddSingleton<IBackupManager, BackupManager>();
        services.AddSingleton<ILegacyManager, LegacyManager>();
        services.AddSingleton<IRuntimeVariablesManager, RuntimeVariablesManager>();
        services.AddSingleton<ISqlServerManager, SqlServerManager>();
        services.AddSingleton<IFunctionsManager, FunctionsManager>();
        services.AddSingleton<IContactFactory, ContactFactory>();
        services.AddSingleton(DisplayLanguage.GetAvailableLanguages());

        services.AddSingleton<MainWindowViewModel>();
        // Kept for the run: its list is built once and reused when the page is shown again.
        services.AddSingleton<InstallationSelectorViewModel>();
        // New on every visit: these pages load their state again when they are shown.
        services.AddTransient<StartPageViewModel>();
        services.AddTransient<SetupTypeViewModel>();
        services.AddTransient<SetupTypeUpdateViewModel>();
        services.AddTransient<ProgramSelectorViewModel>();
        services.AddTransient<InstallationOptionsViewModel>();
        services.AddTransient<ExecuteCheckViewModel>();
        services.AddTransient<CheckInstallationPathsViewModel>();
        services.AddTransient<LicenceViewModel>();
        services.AddTransient<ChangeSqlPasswordViewModel>();
        services.AddTransient<CheckOpenProcessesViewModel>();
        services.AddTransient<InstallationProcessViewModel>();
        services.AddTransient<InstallationSuccessViewModel>();
        services.AddTransient<InstallationCanceledViewModel>();
    }

    /// <summary>
    /// return an service from the service provider
    /// </summary>
    public static T Resolve<T>() => ServiceProvider.GetRequiredService<T>();

    public static void NavigateTo<T>() where T : BaseViewModel
    {
        NavigateTo(typeof(T));
    }

    /// <summary>
    /// Resolves a new page view model and shows it. A page whose constructor navigates on
    /// (CheckOpenProcessesViewModel) starts a navigation while this one resolves; that later
    /// navigation wins.
    /// </summary>
    public static void NavigateTo(Type viewModelType)
    {
        var navigation = ++navigationCount;
        var viewModel = (BaseViewModel)ServiceProvider.GetRequiredService(viewModelType);
        if (navigation == navigationCount)
        {
            MainWindowViewModel.CurrentViewModel = viewModel;
        }
    }

    public static void CanCloseApp(bool canCloseApp)
    {
        MainWindowViewModel.SetCanCloseApp(canCloseApp);
    }

    /// <summary>
    /// Sets the translation language and the UI culture, which IRuntimeInformations reports.
    /// </summary>
    public static void OnLanguageChanged(string languageToken)
    {
        var culture = new CultureInfo(languageToken);
        Thread.CurrentThread.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        IxveNor.Translation.Text.Uebersetzung.SetLanguage(languageToken);
    }
}
