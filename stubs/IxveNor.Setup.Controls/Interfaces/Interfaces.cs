// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using IxveNor.Setup.Controls.MessageBox;
using IxveNor.Setup.Models.Enums;

namespace IxveNor.Setup.Controls.Interfaces
{
    public interface IMessageBoxManager
    {
        Task<MessageBoxResult> Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None);

        /// <summary>The same box, where button is the default result and minWidth the least width of the box.</summary>
        Task<MessageBoxResult> Show(string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult button, double minWidth = 0);

        /// <summary>The lines in a window of their own, with the additional buttons beside its OK button.</summary>
        Task<MessageBoxResult> ShowMultiLineMessage(IEnumerable<string> lines, string caption, List<MessageBoxAdditionalButton> additionalButtons);

        Task<MessageBoxResult> ShowMultiLineMessage(IEnumerable<string> lines, string caption, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult);
    }

    /// <summary>A row of the program list.</summary>
    public interface IProgramSelection
    {
        string Id { get; }

        string Name { get; }

        double Position { get; }

        bool IsSelected { get; set; }

        bool IsLastProduct { get; set; }

        bool PlannedActionCanBeChanged { get; }

        bool IsAlreadyInstalled { get; }

        ProgramSelectionOptions SelectedOption { get; }

        void OnLanguageChanged();
    }

    /// <summary>A row of the installation list.</summary>
    public interface IInstallationSelection
    {
    }

    /// <summary>A row of the installed programs.</summary>
    public interface IInstalledProgram
    {
    }

    /// <summary>An entry of the setup types.</summary>
    public interface ISetupType
    {
    }
}
