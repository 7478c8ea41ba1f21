/*
 * Backs the start screen, where the user picks a server, login and standard XML file. Each setter
 * passes its value to the database manager and re-raises CanGoToTableSelection, whose answer comes
 * from the manager's config and the busy flag. The constructor fills values from an ini file, lets
 * start values override them, then searches a default folder for the XML. Server discovery runs on
 * a background task; the caller hands its result to SetListOfSqlServers. TryLoadStandardXml then
 * CheckDatabaseConnection are meant to run in that order, as the first sets the busy flag and the
 * second clears it.
 */
using DBChecker.Interfaces;
using DBChecker.Manager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace DBChecker.ViewModels
{
    public class StartUpViewModel : BaseViewModel
    {
        private string _standardXmlPath { get; set; }

        public string StandardXmlPath
        {
            get { return _standardXmlPath; }
            set
            {
                _standardXmlPath = value;
                DatabaseManager.SetStandardXmlPath(value);
                OnPropertyChanged(nameof(StandardXmlPath));
                OnPropertyChanged(nameof(CanGoToTableSelection));
            }
        }

        public bool LoadedListOfSqlServers { get; private set; }

        private bool _useWindowsLogin { get; set; }

        public bool UseWindowsLogin
        {
            get { return _useWindowsLogin; }
            set
            {
                _useWindowsLogin = value;
                DatabaseManager.SetUseWindowsLogin(value);
                OnPropertyChanged(nameof(UseWindowsLogin));
                OnPropertyChanged(nameof(CanGoToTableSelection));
            }
        }

        private string _databaseUserName { get; set; }

        public string DatabaseUserName
        {
            get { return _databaseUserName; }
            set
            {
                _databaseUserName = value;
                DatabaseManager.SetDatabaseUserName(value);
                OnPropertyChanged(nameof(DatabaseUserName));
                OnPropertyChanged(nameof(CanGoToTableSelection));
            }
        }

        private string _databaseUserPassword { get; set; }

        public string DatabaseUserPassword
        {
            get { return _databaseUserPassword; }
            set
            {
                _databaseUserPassword = value;
                DatabaseManager.SetDatabaseUserPassword(value);
                OnPropertyChanged(nameof(DatabaseUserPassword));
                OnPropertyChanged(nameof(CanGoToTableSelection));
            }
        }

        private string _selectedSqlServer { get; set; }

        public string SelectedSqlServer
        {
            get { return _selectedSqlServer; }
            set
            {
                _selectedSqlServer = value;

                // Null or empty names are not forwarded, so the manager keeps its previous server
                // while this property shows empty.
                if (!String.IsNullOrEmpty(value))
                    DatabaseManager.SetSqlServer(value);

                OnPropertyChanged(nameof(SelectedSqlServer));
                OnPropertyChanged(nameof(CanGoToTableSelection));
            }
        }

        private bool _isLoadingStandardXmlOrTestsConnection { get; set; }

        /// <summary>
        /// True while the XML loads or the connection is tested; it blocks CanGoToTableSelection.
        /// </summary>
        public bool IsLoadingStandardXmlOrTestsConnection
        {
            get { return _isLoadingStandardXmlOrTestsConnection; }
            set
            {
                _isLoadingStandardXmlOrTestsConnection = value;
                OnPropertyChanged(nameof(IsLoadingStandardXmlOrTestsConnection));
                OnPropertyChanged(nameof(CanGoToTableSelection));
            }
        }

        public ISqlServerDiscovery SqlServerDiscovery { get; set; }

        private IDatabaseManager DatabaseManager { get; set; }

        private ISqlReader SqlReader { get; set; }

        /// <summary>
        /// A single placeholder entry shown until SetListOfSqlServers replaces the list.
        /// </summary>
        public List<string> ListOfSqlServers { get; private set; } = new List<string>() { "Lade SQL-Server Instanzen, bitte warten..." };

        /// <summary>
        /// Leaves DatabaseManager null, so setters and CanGoToTableSelection need the other
        /// constructor's dependencies.
        /// </summary>
        public StartUpViewModel()
        {
        }

        public StartUpViewModel(ISqlServerDiscovery sqlServerDiscovery, IDatabaseManager databaseManager, IIniFileManager iniFileManager, ISqlReader sqlReader)
        {
            SqlServerDiscovery = sqlServerDiscovery;
            DatabaseManager = databaseManager;
            SqlReader = sqlReader;
            // Set first so that a start user name or password can switch it off below.
            UseWindowsLogin = true;

            // Ini values are applied before start values, so a start value wins, e.g. ini server A
            // and start instance B leave B selected.
            ReadIniFile(iniFileManager);

            if (!String.IsNullOrWhiteSpace(AppViewModel.StartStandardXmlPath))
            {
                StandardXmlPath = AppViewModel.StartStandardXmlPath;
            }

            if (!String.IsNullOrWhiteSpace(AppViewModel.StartSqlServerInstanceName))
            {
                SelectedSqlServer = AppViewModel.StartSqlServerInstanceName;
            }

            // A user name or a password alone is enough to switch to SQL login.
            if (!String.IsNullOrWhiteSpace(AppViewModel.StartSqlServerBenutzerName))
            {
                UseWindowsLogin = false;
                DatabaseUserName = AppViewModel.StartSqlServerBenutzerName;
            }

            if (!String.IsNullOrWhiteSpace(AppViewModel.StartSqlServerBenutzerPasswort))
            {
                UseWindowsLogin = false;
                DatabaseUserPassword = AppViewModel.StartSqlServerBenutzerPasswort;
            }

            // Only when neither the ini file nor the start values gave a path.
            if (String.IsNullOrWhiteSpace(StandardXmlPath))
            {
                SearchStandardXmlInDatenUpdateDirectory();
            }
        }

        public bool CanGoToTableSelection
        {
            get
            {
                return DatabaseManager.HasValidConfig() && !IsLoadingStandardXmlOrTestsConnection;
            }
        }

        public void SetListOfSqlServers(List<string> sqlServers)
        {
            ListOfSqlServers = sqlServers;
            OnPropertyChanged(nameof(ListOfSqlServers));
        }

        public void SetStandardXmlPath(string standardXmlPath)
        {
            StandardXmlPath = standardXmlPath;
            OnPropertyChanged(nameof(StandardXmlPath));
        }

        public Task<List<string>> GetSqlServers()
        {
            // Set when discovery starts, not when it finishes.
            LoadedListOfSqlServers = true;
            return Task<List<string>>.Factory.StartNew(() =>
            {
                return SqlServerDiscovery.FindSqlServers();
            });
        }

        public async Task<bool> TryLoadStandardXml()
        {
            IsLoadingStandardXmlOrTestsConnection = true;
            // On success the flag stays set until CheckDatabaseConnection clears it.
            if (!await DatabaseManager.TryLoadStandardXml())
            {
                IsLoadingStandardXmlOrTestsConnection = false;
                return false;
            }
            return true;
        }

        public async Task<bool> CheckDatabaseConnection()
        {
            var connectionString = DatabaseManager.GetConnectionStringBuilder().ConnectionString;
            var connectionOk = await SqlReader.CheckConnection(connectionString);
            // Cleared whatever the result, since CheckConnection turns failures into false.
            IsLoadingStandardXmlOrTestsConnection = false;
            return connectionOk;
        }

        private void ReadIniFile(IIniFileManager iniFileManager)
        {
            // Looks beside the running assembly for the first ini name, then the second; if
            // neither exists the ini step is skipped.
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var iniFileName = Path.Combine(path, "FAKT.INI");
            if (!File.Exists(iniFileName))
            {
                iniFileName = Path.Combine(path, "Rewe.INI");
                if (!File.Exists(iniFileName))
                    iniFileName = String.Empty;
            }

            if (!String.IsNullOrWhiteSpace(iniFileName))
            {
                var instanceName = iniFileManager.ReadEntry(iniFileName, "SQLSERVER", "NAME", String.Empty);
                // Set even when the entry is empty; the setter then does not forward it to the
                // manager.
                SelectedSqlServer = instanceName;
                var pathData = iniFileManager.ReadEntry(iniFileName, "DATEN", "PFAD", String.Empty);
                if (!String.IsNullOrWhiteSpace(pathData))
                {
                    // E.g. D:\Data gives D:\Data\Update\Standard.xml; unlike the fallback search,
                    // the file's existence is not checked.
                    StandardXmlPath = Path.Combine(pathData, "Update", "Standard.xml");
                }
            }
        }

        private void SearchStandardXmlInDatenUpdateDirectory()
        {
            var assemblyExeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Only an existing file is taken, so a missing one leaves the path empty.
            var standardXmlPath = Path.Combine(assemblyExeDirectory, "Daten", "Update", "Standard.xml");
            if (File.Exists(standardXmlPath))
                StandardXmlPath = standardXmlPath;
        }
    }
}
