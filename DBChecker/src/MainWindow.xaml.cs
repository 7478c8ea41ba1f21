using DBChecker.Controls;

namespace DBChecker;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : CustomWindow
{
    public MainWindow()
    {
        // DataContext is assigned by App.OnStartup after this constructor runs.
        InitializeComponent();
    }
}
