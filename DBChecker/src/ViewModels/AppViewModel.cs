using DBChecker.ViewModels;
using System;

namespace DBChecker.ViewModels;

/// <summary>
/// base viewmodel for the app
/// contains the current view, which acts like the
/// main page
/// </summary>
public class AppViewModel : BaseViewModel
{
    public AppViewModel(string[] args)
    {
        // Switch names are compared case-insensitively; unknown arguments and null entries match
        // no case and are skipped.
        if (args is not null && args.Length > 0)
        {
            for (int i = 0; i < args.Length; i += 1)
            {
                var value = args[i];

                switch (value?.ToLower())
                {
                    case "/standardxml":
                        {
                            // GetNexArgValue advances i past the value, so the value is not read
                            // as a switch. Example: "/sqlserver SRV1 /x" leaves i at 1, the loop
                            // moves to 2.
                            StartStandardXmlPath = GetNexArgValue(ref i, args);
                            continue;
                        }
                    case "/sqlserver":
                        {
                            StartSqlServerInstanceName = GetNexArgValue(ref i, args);
                            continue;
                        }
                    case "/sqlanmeldename":
                        {
                            StartSqlServerBenutzerName = GetNexArgValue(ref i, args);
                            continue;
                        }
                    case "/sqlpasswort":
                        {
                            StartSqlServerBenutzerPasswort = GetNexArgValue(ref i, args);
                            continue;
                        }
                }
            }
        }

        // Arguments are parsed first, since the properties they fill are static and may be read
        // when the start view model is built.
        CurrentViewModel = App.Resolve<StartUpViewModel>();
    }

    /// <summary>
    /// In VisualStudio Args kann man einstellen, dass beim Starten die Werte.
    /// StandardXmlPath, SQLInstanceName, SQLAnmeldename und SQLPassword gesetzt werden.
    /// Fehlt der Wert nach dem Argument, wird ein leerer Wert verwendet.
    /// </summary>
    /// <returns></returns>
    private String GetNexArgValue(ref int index, string[] args)
    {
        // A switch in last position gets an empty value. The next argument is always taken, even
        // if it is itself a switch.
        if (index < args.Length - 1)
        {
            index += 1;
            return args[index]?.Trim() ?? string.Empty;
        }

        return string.Empty;
    }



    /// <summary>
    /// Der Start-View bestimmt die aktuell anzuzeigende View
    /// </summary>
    private BaseViewModel _currentPageViewModel = null;
    public BaseViewModel CurrentViewModel
    {
        get { return _currentPageViewModel; }
        set
        {
            // Assigning the same instance raises no notification, so the view is not rebuilt.
            if (_currentPageViewModel != value)
            {
                _currentPageViewModel = value;
                OnPropertyChanged(nameof(CurrentViewModel));
            }
        }
    }

    /// <summary>
    /// wenn über Konfiguration vordefiniert, den Pfad zur Standard.xml setzen
    /// </summary>
    public static String StartStandardXmlPath { get; private set; } = String.Empty;

    ///<summary>
    /// wenn über Konfiguration vordefiniert, den SQL-Instanznamen setzen
    /// </summary>
    public static String StartSqlServerInstanceName { get; private set; } = String.Empty;

    /// <summary>
    /// wenn über Konfiguration vordefiniert, den Benutzernamen für die SQL-Instanz setzen
    /// </summary>
    public static String StartSqlServerBenutzerName { get; private set; } = String.Empty;

    /// <summary>
    /// wenn über Konfiguration vordefiniert, das SQL-Passwort für den Benutzer setzen
    /// </summary>
    public static String StartSqlServerBenutzerPasswort { get; private set; } = String.Empty;

}
