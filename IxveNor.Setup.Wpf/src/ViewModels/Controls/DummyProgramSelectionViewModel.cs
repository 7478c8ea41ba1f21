/*
 * Presents a fixed, non-selectable product entry in the program selection list. Name and
 * description are looked up in the product's localized maps under the current localization name
 * from the runtime information. The action is pinned to NotIncluded and changes are disabled, so
 * the entry is always shown as not included. The constructor turns the product's textual Position
 * into a double. OnLanguageChanged re-raises notifications for the text properties so bindings
 * rebuild them in the new language.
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
    public class DummyProgramSelectionViewModel : BaseViewModel, IProgramSelection
    {
        /// <summary>
        /// Source of the localized display names, descriptions and position text shown by this
        /// entry.
        /// </summary>
        private DummyProduct DummyProduct { get; }

        public bool IsLastProduct { get; set; }

        public BitmapImage Icon { get; }

        public double Position { get; }

        /// <summary>
        /// A new StackPanel is built on every get, so each language change yields freshly
        /// translated rows.
        /// </summary>
        public StackPanel Description
        {
            get
            {
                StackPanel stackPanel = new ();
                // Picks the description whose key equals the current localization name; with no
                // match the translated "not found" notice is shown instead.
                string descriptionText = DummyProduct.Descriptions.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value ?? Uebersetzung.TT("Beschreibungstext nicht gefunden");
                // Each "{lineBreak}" marker becomes its own row, for example
                // "A{lineBreak}{lineBreak}B" yields A, a spacer and B; "&amp;" is turned back into
                // "&" first.
                string[] split = descriptionText.Replace("&amp;", "&").Split(new [] { "{lineBreak}" }, StringSplitOptions.None);
                foreach (string line in split)
                {
                    // Whitespace-only parts count as blank too, and a leading marker produces an
                    // empty first part, so "{lineBreak}A" starts with a spacer.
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
        /// Unlike Description there is no fallback here: with no matching display name, Name is
        /// null.
        /// </summary>
        public string Name => DummyProduct.DisplayNames.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value;

        public bool IsSelected { get; set; }

        /// <summary>
        /// Stays false, so the view cannot let the user toggle this entry.
        /// </summary>
        public bool PlannedActionCanBeChanged { get; } = false;

        public bool IsAlreadyInstalled => false;

        /// <summary>
        /// Fixed at NotIncluded, so EnabledText yields null and DisabledText yields "nicht
        /// enthalten".
        /// </summary>
        public ProgramSelectionOptions SelectedOption { get; } = ProgramSelectionOptions.NotIncluded;

        public int Indent => 0;

        public string Id => string.Empty;

        public string EnabledText
        {
            get
            {
                // Downgrade and NotIncluded have no case here and fall through to null.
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
                // Every option the switch knows gets a text; any other value returns null.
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
        /// The icon and last-entry flag are taken as given; only Position is derived from the
        /// product.
        /// </summary>
        public DummyProgramSelectionViewModel(DummyProduct dummyProduct, BitmapImage icon, bool isLastEntry, IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            IsLastProduct = isLastEntry;
            DummyProduct = dummyProduct;
            // Parsing uses the current culture; if the text does not parse, number is 0, so
            // Position becomes 0.
            _ = double.TryParse(dummyProduct.Position, out double number);
            Position = number;
            Icon = icon;
        }

        /// <summary>
        /// Raised after the base handling so that all four localized properties are re-read with
        /// the new localization name.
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
