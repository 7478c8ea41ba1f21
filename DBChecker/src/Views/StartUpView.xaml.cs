using DBChecker.ViewModels;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System;
using DBChecker.Models;
using System.Collections.Generic;

namespace DBChecker.Views;

/// <summary>
/// Interaction logic for StartUpView.xaml
/// </summary>
public partial class StartUpView : UserControl
{
    public StartUpView()
    {
        InitializeComponent();

        // get sql servers, if available
        Loaded += async (s, e) =>
        {
            if (DataContext is not StartUpViewModel startUpViewModel) { return; }

            // if the user goes back we keep his password ;)
            if (!string.IsNullOrWhiteSpace(startUpViewModel.DatabaseUserPassword))
            {
                // This raises PasswordChanged, which writes the same value back to the view model.
                tbPassword.Password = startUpViewModel.DatabaseUserPassword;
            }

            // Server discovery runs on every load of this view, including after going back.
            List<string> localSqlServers = await startUpViewModel.GetSqlServers();
            startUpViewModel.SetListOfSqlServers(localSqlServers);
        };
    }

    /// <summary>
    /// Browse for the path to the StandardXml
    /// </summary>
    private void StandardXmlButton_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is not StartUpViewModel vm) { return; }

        // The filter only lists files named exactly Standard.xml.
        var dialog = new OpenFileDialog() { Filter = "StandardXml|Standard.xml" };

        if (!string.IsNullOrEmpty(vm.StandardXmlPath))
        {
            dialog.InitialDirectory = Path.GetDirectoryName(vm.StandardXmlPath);
        }

        if (dialog.ShowDialog() == true)
        {
            vm.SetStandardXmlPath(dialog.FileName);
        }
    }

    /// <summary>
    /// die Prüfung der einzelnen Datenbanken starten
    /// </summary>
    private async void GoToTableSelectionClick(object sender, RoutedEventArgs e)
    {
        // async void: an exception from the awaited calls is not caught here and reaches the
        // dispatcher.
        if (DataContext is not StartUpViewModel vm) { return; }

        // The definition file is checked before the connection; navigation happens only when both
        // succeed.
        bool success = await vm.TryLoadStandardXml();
        if (!success)
        {
            MessageBox.Show("Die StandardXml Datei konnte nicht korrekt geladen werden. Bitte überprüfen Sie den Pfad und die Datei.", "StandardXml konnte nicht geladen werden",
                                             MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        bool result = await vm.CheckDatabaseConnection();
        if (!result)
        {   // connection failed
            MessageBox.Show("Es konnte keine Verbindung zum SQL-Server hergestellt werden. Bitte überprüfen Sie die Verbindungsdaten.", "Keine Verbindung zum SQL-Server",
                                             MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        App.NavigateTo<DatabaseSelectionViewModel>();
    }


    /// <summary>
    /// Close MainWindow and Application
    /// </summary>
    private void CloseAppClick(object sender, RoutedEventArgs e)
    {
        Application.Current.MainWindow.Close();
    }

    /// <summary>
    /// Password ist keine Dependency Property, was schade ist.
    /// 
    /// Weil es aber aber praktisch auch notwendig ist, das Password
    /// auch im ViewmModel zu haben, wird es hier behandelt.
    /// </summary>
    private void TbPassword_OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (DataContext is not StartUpViewModel vm) { return; }

        // Runs on every keystroke, so the view model always holds the current password.
        vm.DatabaseUserPassword = tbPassword.Password;
    }
}
