/*
 * Keeps the database choice for a check: loads database names from the injected IDatabaseManager,
 * shows either all of them or only those starting with "SL_", and writes the user's selection and
 * foreign-key option back into the manager. Each change to SelectedDatabases recomputes
 * CanExecuteCheck and replaces the manager's selected list, so the manager mirrors the collection.
 * SelectableDatabases stays null until LoadDatabases has been awaited.
 */
using DBChecker.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace DBChecker.ViewModels
{
    public class DatabaseSelectionViewModel : BaseViewModel
    {
        private bool _canExecuteCheck;

        public DatabaseSelectionViewModel(IDatabaseManager databaseManager)
        {
            SelectedDatabases = new ObservableCollection<string>();
            // Subscribed before any item is added, so even the first selection updates
            // CanExecuteCheck and the manager.
            SelectedDatabases.CollectionChanged += SelectedDatabases_CollectionChanged;
            // Set before AllDatabases is loaded, so the setter only notifies here; the prefix
            // filter is applied later in LoadDatabases.
            OnlyShowIxveNorDatabases = true;
            DatabaseManager = databaseManager;
            // The option shows what the manager still holds from an earlier check.
            _checkPotentialForeignKeys = databaseManager.CheckPotentialForeignKeys;

            // Read once here; the property has no setter, so a later server change on the manager
            // is not shown.
            SelectedSqlServer = databaseManager.GetSqlServer();       
        }

        public string SelectedSqlServer { get; }

        private bool _onlyShowIxveNorDatabases { get; set; }

        public bool OnlyShowIxveNorDatabases
        {
            get => _onlyShowIxveNorDatabases;
            set
            {
                _onlyShowIxveNorDatabases = value;
                // Before LoadDatabases runs, AllDatabases is null, so toggling only raises
                // notifications and SelectableDatabases keeps its old value.
                if (AllDatabases != null)
                {
                    // Where is lazy and re-evaluated on each enumeration of the same list; for
                    // {"SL_A", "Other"} with the option on, only "SL_A" is shown.
                    SelectableDatabases = !_onlyShowIxveNorDatabases ? AllDatabases : AllDatabases.Where(x => x.StartsWith("SL_"));
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectableDatabases));
            }
        }

        public bool CanExecuteCheck
        {
            get => _canExecuteCheck;
            set
            {
                _canExecuteCheck = value;
                OnPropertyChanged();
            }
        }

        private bool _checkPotentialForeignKeys { get; set; }

        private List<string> AllDatabases { get; set; }

        /// <summary>
        /// The setter raises no notification, so the filter setter and LoadDatabases raise it
        /// themselves.
        /// </summary>
        public IEnumerable<string> SelectableDatabases { get; set; }

        public bool CheckPotentialForeignKeys
        {
            get => _checkPotentialForeignKeys;
            set
            {
                // The manager gets the value too, so the next check run uses it.
                DatabaseManager.CheckPotentialForeignKeys = value;
                _checkPotentialForeignKeys = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<string> SelectedDatabases { get; }

        public IDatabaseManager DatabaseManager { get; set; }

        public async Task LoadDatabases()
        {
            AllDatabases = await DatabaseManager.ReadDatabases();
            // Filtered to the "SL_" prefix as OnlyShowIxveNorDatabases currently says.
            SelectableDatabases = !OnlyShowIxveNorDatabases ? AllDatabases : AllDatabases.Where(x => x.StartsWith("SL_"));
            OnPropertyChanged(nameof(SelectableDatabases));
        }

        private void SelectedDatabases_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // An empty collection, for example after Clear, disables the check again.
            CanExecuteCheck = SelectedDatabases.Any();
            // A new copy is passed on every change, so adding three items one by one calls this
            // three times.
            DatabaseManager.SetSelectedDatabases(SelectedDatabases.ToList());
        }
    }
}
