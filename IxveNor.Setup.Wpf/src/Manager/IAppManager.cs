/*
 * Declares a contract for switching between view models by type, returning to a previous view, and
 * controlling application shutdown.
 */
using IxveNor.Setup.Controls.ViewModels;

namespace IxveNor.Setup.Wpf.Manager
{
    public interface IAppManager
    {
        void NavigateTo<T>() where T : BaseViewModel;
        void NavigateToPreviousView();
        void Shutdown();
        void SetPreviousView(BaseViewModel previuosViewModel);
        void CanCloseApp(bool canCloseApp);
    }
}
