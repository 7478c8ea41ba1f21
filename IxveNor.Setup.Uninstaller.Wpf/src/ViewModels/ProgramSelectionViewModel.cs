/*
 * Represents one package as a row in the uninstall program selection, built from the package's
 * setup settings and its installed state. Installed packages start selected for uninstall and may
 * be toggled, while the others stay NotIncluded and cannot be changed. Names and descriptions are
 * looked up for the current localization through TryGetFirstForLocalization, and the description
 * is rebuilt into WPF elements on every read. Position and Indent order and indent the rows, and
 * SetFeaturePosition places a feature under its parent. OnLanguageChanged raises notifications for
 * the text properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Translation;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class ProgramSelectionViewModel : BaseViewModel, IProgramSelection
    {
        private PackageSettings PackageSettings { get; }
        private PackageInfo PackageInfo { get; }

        /// <summary>
        /// SelectedOption stays NotIncluded unless the constructor finds the package installed. It
        /// is get-only, so it cannot change after construction.
        /// </summary>
        public ProgramSelectionOptions SelectedOption { get; } = ProgramSelectionOptions.NotIncluded;

        public ProgramSelectionViewModel(PackageSettings package, PackageInfo packageInfo, BitmapImage icon, ICommand checkedChangedCommand, IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            PackageSettings = package;
            PackageInfo = packageInfo;
            Icon = icon;
            // A missing or unparsable Position leaves 0, so such a package sorts as position 0.
            double.TryParse(package.Configuration.Position, out double positionAsDouble);
            Position = positionAsDouble;
            CheckedChangedCommand = checkedChangedCommand;
            // Installed packages are the only ones that start selected and whose selection may be
            // changed. For every other package, PlannedActionCanBeChanged and the selection stay
            // false.
            if (packageInfo.IsInstalled)
            {
                SelectedOption = ProgramSelectionOptions.Uninstall;
                PlannedActionCanBeChanged = true;
                ProgramShouldBeUninstalled = true;
            }
        }

        public bool IsLastProduct { get; set; }

        public BitmapImage Icon { get; }
        public double Position { get; private set; }

        public StackPanel Description
        {
            get
            {
                // A new panel is created on every read, so a Description notification rebuilds the
                // elements in the current localization.
                StackPanel stackPanel = new();

                // The "&amp;" entity is decoded before the text reaches the TextBlock. An empty
                // segment from "{lineBreak}" becomes a 10-pixel transparent gap, so consecutive
                // markers add blank space.
                var description = (TryGetFirstForLocalization(PackageSettings.Configuration.Descriptions) ?? Uebersetzung.TT("Beschreibungstext nicht gefunden")).Replace("&amp;", "&");
                var descriptionSplit = description.Split(new[] { "{lineBreak}" }, StringSplitOptions.None);

                foreach (string split in descriptionSplit)
                {
                    // Whitespace-only segments also count as empty, so a segment made only of
                    // spaces produces a gap too.
                    if (string.IsNullOrWhiteSpace(split))
                    {
                        stackPanel.Children.Add(new Separator
                        {
                            Height = 10,
                            Foreground = new SolidColorBrush(Colors.Transparent),
                            Background = new SolidColorBrush(Colors.Transparent),
                        });
                    }
                    else
                    {
                        stackPanel.Children.Add(new TextBlock
                        {
                            Text = split,
                            TextWrapping = TextWrapping.Wrap,
                        });
                    }
                }

                return stackPanel;
            }
        }

        /// <summary>
        /// Looks up a text in three fallback steps. With localization "de-AT" and the keys "de-DE"
        /// and "en-US", there is no exact match, so the language "de" then matches "de-DE" by
        /// prefix. With "fr-FR" neither step matches, and the first entry, "de-DE", is used. An
        /// empty list returns null.
        /// </summary>
        private string? TryGetFirstForLocalization(List<KeyValuePair> texts)
        {
            string localization = RuntimeInformations.GetLocalizationName();

            // First handle the full localization
            string? text = texts.FirstOrDefault(x => x.Key == localization)?.Value;

            if (text == null)
            {
                // If not found, try to find a matching language
                string language = localization.Split('-').First();

                text = texts.FirstOrDefault(x => x.Key.StartsWith(language))?.Value;
            }

            if (text == null)
            {
                // If still nothing is found, take the first entry that is available
                text = texts.FirstOrDefault()?.Value;
            }

            return text;
        }

        public string? Name => TryGetFirstForLocalization(PackageSettings.Configuration.DisplayNames);

        /// <summary>
        /// This is the backing state for IsSelected. The constructor sets it directly, without
        /// raising a change notification.
        /// </summary>
        private bool ProgramShouldBeUninstalled { get; set; }

        public bool IsSelected
        {
            get => ProgramShouldBeUninstalled;
            set
            {
                // The setter only raises PropertyChanged; CheckedChangedCommand is not invoked
                // from here.
                ProgramShouldBeUninstalled = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool PlannedActionCanBeChanged { get; }

        /// <summary>
        /// Places a feature right after its parent by dividing its own position by ten. For
        /// example, parent 3 and configured position "5" give 3.5, and the row is indented by 50.
        /// </summary>
        public void SetFeaturePosition(double parentPosition)
        {
            double.TryParse(PackageSettings.Configuration.Position, out double position);
            Position = (position / 10) + parentPosition;
            Indent = 50;
        }

        /// <summary>
        /// Returns false when PackageInfo is null.
        /// </summary>
        public bool IsAlreadyInstalled => PackageInfo?.IsInstalled ?? false;

        public int Indent { get; private set; }

        public string Id => PackageSettings.Type;

        public string EnabledText
        {
            get
            {
                // Downgrade and NotIncluded have no enabled text, so they yield null.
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

                    default:
                        return null;
                }
            }
        }

        public string DisabledText
        {
            get
            {
                // Covers every option that EnabledText handles, plus Downgrade and NotIncluded;
                // any other value yields null.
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

                    default:
                        return null;
                }
            }
        }

        public ICommand CheckedChangedCommand { get; }
        public IRuntimeInformations RuntimeInformations { get; }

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
