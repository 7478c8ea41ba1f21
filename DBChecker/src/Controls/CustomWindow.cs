using System.Windows;

namespace DBChecker.Controls;

/// <summary>
/// Window of the DB checker, written in code alone so that XAML files can use it as their root.
/// </summary>
public class CustomWindow : Window
{
    public CustomWindow()
    {
        Title = "DB-Checker";
        Width = 1000;
        Height = 650;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }
}
