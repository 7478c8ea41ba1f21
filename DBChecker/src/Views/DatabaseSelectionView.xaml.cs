using DBChecker.ViewModels;
using System.Windows.Controls;
using System.Windows;

namespace DBChecker.Views;

/// <summary>
/// Interaction logic for DatabaseSelectionView.xaml
/// </summary>
public partial class DatabaseSelectionView : UserControl
{
    public DatabaseSelectionView()
    {
        InitializeComponent();

        // The view is built from a DataTemplate, so DataContext is already the view model when
        // Loaded fires; any other DataContext loads nothing.
        Loaded += async (s, e) =>
        {
            if (DataContext is not DatabaseSelectionViewModel vm)
            {
                return;
            }

            await vm.LoadDatabases();
        };

        // SelectAll and UnselectAll raise SelectionChanged, which keeps SelectedDatabases in step.
        chbSelectAll.Checked += (sender, e) => { lbDatabases.SelectAll();};
        chbSelectAll.Unchecked += (sender, e) => { lbDatabases.UnselectAll();};
    }

    /// <summary>
    /// zur Prüfung der ausgewählten Datenbanken wechseln
    /// </summary>
    private void CheckTables(object sender, RoutedEventArgs e)
    {
        // Navigate to next ViewModel
        App.NavigateTo<ResultsViewModel>();
    }

    /// <summary>
    /// die aktuell ausgewählten auch als Collection beim ViewModel
    /// registrieren
    /// </summary>
    private void Database_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (DataContext is not DatabaseSelectionViewModel vm)
        {
            return;
        }

        // Only the change is applied, and the foreach casts every item to string, so list items
        // must be strings.
        foreach (string addedItem in e.AddedItems)
        {
            vm.SelectedDatabases.Add(addedItem);
        }

        foreach (string removedItem in e.RemovedItems)
        {
            vm.SelectedDatabases.Remove(removedItem);
        }
    }

    /// <summary>
    /// zurück zur ersten Seite
    /// </summary>
    private void BackClick(object sender, RoutedEventArgs e)
    {
        App.NavigateTo<StartUpViewModel>();
    }
}
