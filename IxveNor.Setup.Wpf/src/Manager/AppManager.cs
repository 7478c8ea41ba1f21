/*
 * Passes close permission, navigation and shutdown requests on to App and the current WPF
 * Application, and keeps one view model whose type later serves as the back-navigation target.
 */
using IxveNor.Setup.Controls.ViewModels;
using System.Windows;

namespace IxveNor.Setup.Wpf.Manager
{
    public class AppManager : IAppManager
    {
        private BaseViewModel _previuosViewModel;

        public void CanCloseApp(bool canCloseApp)
        {
            App.CanCloseApp(canCloseApp);
        }

        public void NavigateTo<T>() where T : BaseViewModel
        {
            App.NavigateTo<T>();
        }

        public void NavigateToPreviousView()
        {
            // Needs a prior SetPreviousView call; otherwise the field is null and GetType throws.
            App.NavigateTo(_previuosViewModel.GetType());
        }

        public void SetPreviousView(BaseViewModel previuosViewModel)
        {
            _previuosViewModel = previuosViewModel;
        }

        public void Shutdown()
        {
            Application.Current.Shutdown();
        }
    }
}
