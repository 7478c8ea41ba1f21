using IxveNor.Setup.Controls.Factory;
using IxveNor.Setup.Controls.Factory.Interfaces;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.MessageBox;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Manager.IO;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Manager.Uninstall;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Uninstaller.Wpf.Models;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using IxveNor.Uninstaller.Wpf.Manager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

namespace IxveNor.Setup.Uninstaller.Wpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static IServiceProvider ServiceProvider { get; set; } = null!;

        private static UninstallerWindowViewModel WindowViewModel { get; set; } = null!;

        private static int navigationCount;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // German is the language of the texts; the provider must be built before the window's
            // view model is created, because it reads the setup configuration.
            OnLanguageChanged("de-DE");
            var services = new ServiceCollection();
            ConfigureServices(services);
            ServiceProvider = services.BuildServiceProvider();

            WindowViewModel = Resolve<UninstallerWindowViewModel>();
            WindowViewModel.AvailableLanguages = DisplayLanguage.GetAvailableLanguages();
            new UninstallerWindow { DataContext = WindowViewModel }.Show();
            NavigateTo<UninstallInstanceViewModel>();
        }

        private static void ConfigureServices(IServiceCollection services)
        {
            // The log starts in the temporary folder; the removal moves it into the installation.
            var logger = new UninstallLogger(new ComparablePath(Path.Combine(Path.GetTempPath(), "IxveNor", "Uninstall")));
            services.AddSingleton<ILogger>(logger);
            services.AddSingleton<IUserProtocollLogger>(logger);
            services.AddSingleton<IAppManager, AppManager>();
            services.AddSingleton<IRuntimeInformations, RuntimeInformations>();
            services.AddSingleton<IUninstallRuntimeConfiguration, UninstallRuntimeConfiguration>();
            services.AddSingleton<IRuntimeConfiguration>(provider => provider.GetRequiredService<IUninstallRuntimeConfiguration>());
            services.AddSingleton<IFileSystemManager, FileSystemManager>();
            services.AddSingleton<IMessageBoxManager, MessageBoxManager>();
            services.AddSingleton<IExternProgramsManager, ExternProgramsManager>();
            services.AddSingleton<IOpenProcessesManager, OpenProcessesManager>();
            services.AddSingleton<IBackupManager, BackupManager>();
            services.AddSingleton<IRuntimeVariablesManager, RuntimeVariablesManager>();
            services.AddSingleton<IFunctionsManager, FunctionsManager>();
            services.AddSingleton<IContactFactory, ContactFactory>();

            services.AddSingleton<UninstallerWindowViewModel>();
            // Kept for the run: its list is loaded once and reused when the page is shown again.
            services.AddSingleton<UninstallInstanceViewModel>();
            // New on every visit, each removal with a manager of its own.
            services.AddTransient<IUninstallationManager, UninstallationManager>();
            services.AddTransient<UninstallProgramViewModel>();
            services.AddTransient<CheckOpenProcessesViewModel>();
            services.AddTransient<UninstallProcessViewModel>();
            services.AddTransient<UninstallSuccessViewModel>();
        }

        /// <summary>
        /// return an service from the service provider
        /// </summary>
        public static T Resolve<T>() => ServiceProvider.GetRequiredService<T>();

        /// <summary>
        /// Resolves the page view model and shows it. A page whose constructor navigates on
        /// (CheckOpenProcessesViewModel) starts a navigation while this one resolves; that later
        /// navigation wins.
        /// </summary>
        public static void NavigateTo<T>() where T : BaseViewModel
        {
            var navigation = ++navigationCount;
            var viewModel = Resolve<T>();
            if (navigation == navigationCount)
            {
                WindowViewModel.CurrentViewModel = viewModel;
            }
        }

        public static void CanCloseApp(bool canCloseApp)
        {
            WindowViewModel.CanCloseApp = canCloseApp;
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
}
