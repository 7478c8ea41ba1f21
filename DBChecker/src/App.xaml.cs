/*
 * Starts the WPF application by building a dependency-injection container, creating the main
 * window and an AppViewModel from the command-line arguments, and binding the two together. The
 * static Resolve and NavigateTo methods give views and view models access to that container.
 * NavigateTo switches pages by replacing AppViewModel.CurrentViewModel, which the window shows
 * through its DataContext.
 */
using DBChecker.Interfaces;
using DBChecker.Manager;
using DBChecker.Models;
using DBChecker.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Windows;

namespace DBChecker;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    public static AppViewModel AppViewModel { get; private set; } = null!;

    private static IServiceProvider ServiceProvider { get; set; } = null!;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var services = new ServiceCollection();
        ConfigureServices(services);
        // ServiceProvider has to be assigned before AppViewModel is created, because the
        // AppViewModel constructor calls Resolve to get StartUpViewModel.
        ServiceProvider = services.BuildServiceProvider();
        
        var mainWindow = new MainWindow();
        AppViewModel = new AppViewModel(e.Args);

        mainWindow.DataContext = AppViewModel;

        mainWindow.Show();
    }

    private void ConfigureServices(IServiceCollection services)
    {
        services.AddSingleton<IDatabaseManager, DatabaseManager>();
        services.AddSingleton<IStandardXmlLocator, StandardXmlLocator>();
        services.AddSingleton<IStandardXmlManager, StandardXmlManager>();
        services.AddSingleton<IIniFileManager, IniFileManager>();
        services.AddTransient<ICheckManager, CheckManager>();
        services.AddTransient<ISqlServerDiscovery, SqlServerDiscovery>();
        services.AddTransient<IResourcenManager, ResourcenManager>();
        services.AddTransient<ISqlReader, SqlReader>();

        // Everything is resolved from the root provider, so this scoped StartUpViewModel is
        // created once and returned again on each navigation back, while the transient view models
        // are created anew each time.
        services.AddScoped(typeof(StartUpViewModel));
        services.AddTransient(typeof(DatabaseSelectionViewModel));
        services.AddTransient(typeof(ResultsViewModel));
        services.AddTransient(typeof(DeleteRecordsViewModel));
    }
    /// <summary>
    /// set the current viewmodel and create a new
    /// instance of the viewmodel
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static void NavigateTo<T>() where T : BaseViewModel
    {
        // GetRequiredService throws if T is not registered.
        AppViewModel.CurrentViewModel = Resolve<T>();
    }

    /// <summary>
    /// return an service from the service provider
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static T Resolve<T>() => ServiceProvider.GetRequiredService<T>();
}
