/*
 * Passes navigation and the closing block on to the static App members, and shutdown to the
 * running WPF application.
 */
namespace IxveNor.Uninstaller.Wpf.Manager
{
    using System.Windows;
    using IxveNor.Setup.Controls.ViewModels;
    using IxveNor.Setup.Uninstaller.Wpf;

    /// <summary>
    /// Navigation, shutdown and the closing block through the application object.
    /// </summary>
    public class AppManager : IAppManager
    {
        public void NavigateTo<T>()
            where T : BaseViewModel
        {
            // App numbers each navigation, so if resolving T starts another navigation, that later
            // page is the one shown.
            App.NavigateTo<T>();
        }

        public void Shutdown()
        {
            Application.Current.Shutdown();
        }

        public void CanCloseApp(bool canCloseApp)
        {
            // UninstallerWindow cancels closing while this flag is false.
            App.CanCloseApp(canCloseApp);
        }
    }
}
