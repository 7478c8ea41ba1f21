/*
 * Lets view models navigate by view model type, shut the app down, and set whether closing is
 * allowed.
 */
namespace IxveNor.Uninstaller.Wpf.Manager
{
    using System.Runtime.CompilerServices;
    using IxveNor.Setup.Controls.ViewModels;

    public interface IAppManager
    {
        void NavigateTo<T>()
            where T : BaseViewModel;

        void Shutdown();

        void CanCloseApp(bool canCloseApp);
    }
}
