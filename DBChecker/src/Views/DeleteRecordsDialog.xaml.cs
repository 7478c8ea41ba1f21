/*
 * Modal window that lists error records in a grid and lets the user delete them through the
 * DeleteRecordsViewModel set as its DataContext. The close button ends the dialog with false. The
 * delete button asks for confirmation, awaits DeleteRecordsAsync, reports success or the exception
 * message, and then closes with true. AutoGeneratingColumn gives the generated grid columns German
 * headers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DBChecker.Controls;
using DBChecker.ViewModels;

namespace DBChecker.Views;

/// <summary>
/// Interaction logic for DeleteRecordsDialog.xaml
/// </summary>
public partial class DeleteRecordsDialog : CustomWindow
{
    public DeleteRecordsDialog()
    {
        InitializeComponent();

        btnClose.Click += (sender, e) =>
        {
            this.DialogResult = false;
            this.Close();
        };

        btnDeleteRecords.Click += async (sender, e) =>
        {
            // Without the expected view model the click does nothing, and the dialog stays open.
            if (DataContext is not DeleteRecordsViewModel vm)
            {
                return;
            }

            var result = MessageBox.Show("Wollen Sie die fehlerhaften Datensätze wirklich löschen?", "Datensätze löschen", 
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            // Choosing No returns before anything is deleted and leaves the dialog open.
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                await vm.DeleteRecordsAsync();
                MessageBox.Show("Die fehlerhaften Datensätze wurden gelöscht.", "Datensätze löschen", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Es trat ein Fehler beim Löschen der Datensätze auf: " + ex.Message, "Datensätze löschen", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // This runs after a success and after a caught failure, so true means the user
            // confirmed the deletion, not that it succeeded.
            this.DialogResult = true;
            this.Close();
        };

        dgErrors.AutoGeneratingColumn += (sender, e) =>
        {
            // Header still holds the property name here. Properties not listed below keep their
            // own names as headers.
            switch (e.Column.Header)
            {
                case "Database":
                    e.Column.Header = "Datenbank";
                    break;

                case "Table":
                    e.Column.Header = "Tabelle";
                    break;

                case "IdColumn":
                    e.Column.Header = "Id-Spalte";
                    break;

                case "Id":
                    e.Column.Header = "_ID";
                    break;

                case "Key":
                    e.Column.Header = "Schlüsselfeld";
                    break;

                case "ErrorText":
                    e.Column.Header = "Fehler";
                    break;
            }
        };

    }

}
