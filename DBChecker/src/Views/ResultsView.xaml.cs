using DBChecker.ViewModels;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DBChecker.Models;
using DBChecker.Views;
using System;

namespace DBChecker.Views;

/// <summary>
/// Interaction logic for ResultsView.xaml
/// </summary>
public partial class ResultsView : UserControl
{
    private GridLength _currentWidth;
    /// <summary>
    /// A cancelled source stays cancelled; each ResultsView created by the DataTemplate gets its
    /// own.
    /// </summary>
    private CancellationTokenSource _tokenSource;

    public ResultsView()
    {
        InitializeComponent();

        // using a token source for the async db access
        _tokenSource = new CancellationTokenSource();

        Loaded += async (s, e) =>
        {
            var vm = DataContext as ResultsViewModel;
            if (vm == null) { return; }
            // Subscribed before StartCheck so the view model can raise the delete dialog while the
            // check runs.
            vm.InvokeDeleteDialog += ResultViewModel_InvokeDeleteDialog;

            try
            {
                // The continuation task completes normally even when the check faults or is
                // cancelled, so the await does not rethrow that; the reset runs in both cases. It
                // uses the default scheduler and is not bound to the UI thread.
                await vm.StartCheck(_tokenSource.Token).ContinueWith(x =>
                {
                    if (x.IsCanceled || x.IsFaulted)
                    {
                        vm.ResetAfterCancellation();
                    }
                        
                });
            }
            catch (Exception)
            {
            }
        };

        btnShowProtocol.Click += (sender, e) =>
        {
            if (lbProtocol.Visibility == Visibility.Visible)
            {
                lbProtocol.Visibility = Visibility.Collapsed;
                Splitter.Visibility = Visibility.Collapsed;
                // Saved before collapsing so showing the log again restores the width the user set
                // with the splitter.
                _currentWidth = MainGrid.ColumnDefinitions[1].Width;
                // A collapsed star column would still take half the grid; width 0 gives the space
                // to column 0.
                MainGrid.ColumnDefinitions[1].Width = new (0);
            }
            else
            {
                lbProtocol.Visibility = Visibility.Visible;
                Splitter.Visibility = Visibility.Visible;
                MainGrid.ColumnDefinitions[1].Width = _currentWidth;
            }
        };
    }

    /// <summary>
    /// routed events of the Deletedialog
    /// ViewModel has invoked the dialog ---> fill and show the dialog
    /// </summary>
    /// <param name="records"></param>
    private void ResultViewModel_InvokeDeleteDialog(List<ErrorRecord> records)
    {   // Create a new delete viewmodel and dialog
        // Transient, so every dialog gets a fresh view model holding only these records.
        var vm = App.Resolve<DeleteRecordsViewModel>();
        vm.Records = records;

        var dlg = new DeleteRecordsDialog
        {
            Owner = Application.Current.MainWindow,
            DataContext = vm
        };
        // Must be modal, because the dialog sets DialogResult.
        dlg.ShowDialog();
    }

    /// <summary>
    /// Cancel the running check or close the application when the check is complete
    /// </summary>
    private void CancelClick(object sender, RoutedEventArgs e)
    {
        if (DataContext is not ResultsViewModel vm) { return; }

        // The same button cancels a running check and closes the application once the check is
        // complete.
        if (vm.IsCheckComplete)
        {
            Application.Current.MainWindow.Close();
        }
        else
        {
            // With true, an exception from a registered callback is thrown straight into this
            // handler.
            _tokenSource.Cancel(true);
        }
    }

    /// <summary>
    /// go to back action
    /// </summary>
    private void BackClick(object sender, RoutedEventArgs e)
    {
        // A check still running stops, so it does not work on beside the next one.
        _tokenSource.Cancel();
        App.NavigateTo<DatabaseSelectionViewModel>();
    }

    /// <summary>
    /// die Protokollzeilen als Textdatei speichern
    /// für die spätere Auswertung
    /// </summary>
    private void SaveProtocolClick(object sender, RoutedEventArgs e)
    {
        if (DataContext is not ResultsViewModel vm) { return; }

        vm.SaveProtocol();
    }

    private void CopyToClipboardClick(object sender, RoutedEventArgs e)
    {
        if (DataContext is not ResultsViewModel vm) { return; }

        // Log lines come first, then per database its name and its tab-indented errors, warnings
        // and hints, without category labels.
        List<string> entries = new(vm.LogEntries);

        foreach (var item in vm.Results)
        {
            entries.Add(item.DatabaseName);
            foreach (var error in item.Errors)
            {
                entries.Add("\t" + error);
            }

            foreach (var warning in item.Warnings)
            {
                entries.Add("\t" + warning);
            }

            foreach (var hint in item.Hints)
            {
                entries.Add("\t" + hint);
            }
        }

        Clipboard.SetText(string.Join(Environment.NewLine, entries));
    }
}
