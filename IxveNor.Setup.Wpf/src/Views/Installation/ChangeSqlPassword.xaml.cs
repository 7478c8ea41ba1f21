using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    /// <summary>
    /// Interaction logic for ChangeSqlPassword.xaml
    /// </summary>
    public partial class ChangeSqlPassword : UserControl
    {
        public ChangeSqlPassword()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(ChangeSqlPassword));
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.SecurePassword cannot be bound, so each change hands a copy to the view model.
        /// </summary>
        private void PasswordOnChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is ChangeSqlPasswordViewModel vm)
            {
                vm.Password = ((PasswordBox)sender).SecurePassword;
            }
        }

        private void PasswordRepeatOnChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is ChangeSqlPasswordViewModel vm)
            {
                vm.PasswordRepeat = ((PasswordBox)sender).SecurePassword;
            }
        }
    }
}
