using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;

namespace IxveNor.Setup.Uninstaller.Wpf
{
    /// <summary>
    /// Interaction logic for UninstallerWindow.xaml
    /// </summary>
    public partial class UninstallerWindow : Window
    {
        public UninstallerWindow()
        {
            InitializeComponent();
            // The contact text needs the view model, which is set as DataContext after construction.
            DataContextChanged += (s, e) => (DataContext as UninstallerWindowViewModel)?.CreateKontakt(KontaktTextBlock);
        }

        private void LanguageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is UninstallerWindowViewModel vm && LanguageComboBox.SelectedItem is DisplayLanguage language)
            {
                vm.OnLanguageChanged(language.Token);
            }
        }

        /// <summary>
        /// Closing is refused while the removal runs (UninstallProcessViewModel blocks it).
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (DataContext is UninstallerWindowViewModel vm && !vm.CanCloseApp)
            {
                e.Cancel = true;
            }
        }
    }
}
