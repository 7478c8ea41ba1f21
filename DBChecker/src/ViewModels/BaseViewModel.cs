using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DBChecker.ViewModels;

/// <summary>
/// Base class for all ViewModels
/// </summary>
public class BaseViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Wird immer dann aufgerufen, wenn sich ein Property ändert
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Wird von der Property aufgerufen, die geändert wurde, meldet die Änderung an alle Views weiter
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        // CallerMemberName supplies the calling property's name; a null or empty name tells WPF
        // that all properties changed.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
