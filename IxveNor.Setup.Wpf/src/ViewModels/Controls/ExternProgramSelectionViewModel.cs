/*
 * Wraps an external product as a selectable entry in the program selection list. The user's choice
 * lives in a private flag exposed through IsSelected, which notifies bindings on every set. The
 * planned action is fixed to Add and can be toggled unless the product needs a 64-bit system the
 * machine does not have. Name and description are looked up by the current localization name,
 * tolerating missing maps. OnLanguageChanged refreshes the localized texts.
 */
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Translation;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxveNor.Setup.Wpf.ViewModels.Controls
{
    public class ExternProgramSelectionViewModel : BaseViewModel, IProgramSelection
    {
        private ExternProduct ExternProduct { get; }

        /// <summary>
        /// Backing store for IsSelected; starts false, so the product is not selected until set.
        /// </summary>
        private bool ProgramShouldBeInstalled { get; set; }

        public bool IsLastProduct { get; set; }

        public BitmapImage Icon { get; }

        public double Position { get; }

        public StackPanel Description
        {
            get
            {
                StackPanel stackPanel = new ();
                // The null-conditional on Descriptions means a product without any description map
                // also shows the translated "not found" notice.
                string descriptionText = ExternProduct.Descriptions?.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value ?? Uebersetzung.TT("Beschreibungstext nicht gefunden");
                // Splitting on "{lineBreak}" gives one row per part; "&amp;" is decoded first so
                // that the text shows a plain ampersand.
                string[] split = descriptionText.Replace("&amp;", "&").Split(new [] { "{lineBreak}" }, StringSplitOptions.None);
                foreach (string line in split)
                {
                    // Whitespace-only parts become 10-unit transparent spacers, so consecutive
                    // markers add vertical space between text rows.
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        stackPanel.Children.Add(new Separator { Height = 10, Foreground = new SolidColorBrush(Colors.Transparent), Background = new SolidColorBrush(Colors.Transparent) });
                    }
                    else
                    {
                        stackPanel.Children.Add(new TextBlock { Text = line, TextWrapping = TextWrapping.Wrap });
                    }
                }

                return stackPanel;
            }
        }

        /// <summary>
        /// Null when DisplayNames is missing or holds no entry for the current localization name.
        /// </summary>
        public string Name => ExternProduct.DisplayNames?.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value;

        /// <summary>
        /// Setting this from code or from the view raises a change notification so the checkbox
        /// state stays in sync.
        /// </summary>
        public bool IsSelected
        {
            get => ProgramShouldBeInstalled;
            set
            {
                ProgramShouldBeInstalled = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// False only when the product is flagged OnlyAt64Bit and the operating system is 32-bit;
        /// every other combination allows a change.
        /// </summary>
        public bool PlannedActionCanBeChanged
        {
            get
            {
                if (ExternProduct.OnlyAt64Bit && !Environment.Is64BitOperatingSystem)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsAlreadyInstalled => false;

        /// <summary>
        /// Fixed at Add, so EnabledText yields "hinzufügen" and DisabledText yields "nicht
        /// hinzufügen".
        /// </summary>
        public ProgramSelectionOptions SelectedOption { get; } = ProgramSelectionOptions.Add;

        public int Indent => 0;

        /// <summary>
        /// Uses the product's Name, not a localized display name, so the id does not change with
        /// the language.
        /// </summary>
        public string Id => ExternProduct.Name;

        public string EnabledText
        {
            get
            {
                // Downgrade and NotIncluded have no case and yield null.
                switch (SelectedOption)
                {
                    case ProgramSelectionOptions.Installed:
                        return Uebersetzung.TT("installiert");
                    case ProgramSelectionOptions.Add:
                        return Uebersetzung.TT("hinzufügen");
                    case ProgramSelectionOptions.Update:
                        return Uebersetzung.TT("aktualisieren");
                    case ProgramSelectionOptions.Repair:
                        return Uebersetzung.TT("reparieren");
                    case ProgramSelectionOptions.Uninstall:
                        return Uebersetzung.TT("deinstallieren");
                }

                return null;
            }
        }

        public string DisabledText
        {
            get
            {
                // Each listed option maps to its negated text; an option outside this list yields
                // null.
                switch (SelectedOption)
                {
                    case ProgramSelectionOptions.Installed:
                        return Uebersetzung.TT("nicht installiert");
                    case ProgramSelectionOptions.Downgrade:
                        return Uebersetzung.TT("nicht möglich");
                    case ProgramSelectionOptions.Add:
                        return Uebersetzung.TT("nicht hinzufügen");
                    case ProgramSelectionOptions.Update:
                        return Uebersetzung.TT("nicht aktualisieren");
                    case ProgramSelectionOptions.Repair:
                        return Uebersetzung.TT("nicht reparieren");
                    case ProgramSelectionOptions.NotIncluded:
                        return Uebersetzung.TT("nicht enthalten");
                    case ProgramSelectionOptions.Uninstall:
                        return Uebersetzung.TT("nicht deinstallieren");
                }

                return null;
            }
        }

        public ICommand CheckedChangedCommand { get; }

        private IRuntimeInformations RuntimeInformations { get; }

        /// <summary>
        /// The icon and last-entry flag are stored as given; only Position is derived.
        /// </summary>
        public ExternProgramSelectionViewModel(ExternProduct externProduct, BitmapImage icon, bool isLastEntry, IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            IsLastProduct = isLastEntry;
            ExternProduct = externProduct;
            // Position is turned into text and parsed back with the current culture; if parsing
            // fails, number is 0 and so is Position.
            _ = double.TryParse(externProduct.Position.ToString(), out double number);
            Position = number;
            Icon = icon;
        }

        /// <summary>
        /// Re-raises the four localized properties after the base handling so the view re-reads
        /// them in the new language.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(EnabledText));
            OnPropertyChanged(nameof(DisabledText));
        }
    }
}
