using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Wpf.ViewModels.Windows;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IxveNor.Setup.Wpf;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        // The contact text needs the view model, which is set as DataContext after construction.
        DataContextChanged += (s, e) => (DataContext as MainWindowViewModel)?.CreateKontakt(KontaktTextBlock);
    }

    private void LanguageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (DataContext is MainWindowViewModel vm && LanguageComboBox.SelectedItem is DisplayLanguage language)
        {
            vm.OnLanguageChanged(language.Token);
        }
    }

    /// <summary>
    /// Closing is refused while a page has blocked it, e.g. during the installation.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        if (DataContext is MainWindowViewModel vm && !vm.CanCloseApp)
        {
            e.Cancel = true;
        }
    }
}
