// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System;
using System.IO;
using System.Windows.Media.Imaging;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Interfaces;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Controls.ViewModels
{
    /// <summary>The window of the installer or uninstaller: version, variant and branding.</summary>
    public abstract class BaseInstallerViewModel : BaseViewModel
    {
        protected BaseInstallerViewModel(ILogger logger)
        {
            Logger = logger;
        }

        protected ILogger Logger { get; }

        public string Versionnumber { get; set; }

        public string Buildnumber { get; set; }

        public bool ShowBuildNumber { get; set; }

        public string SetupLanguageVersion { get; set; }

        public string SetupArt { get; set; }

        public bool ShowBrandingLogo { get; set; }

        public BitmapImage BrandingLogo { get; private set; }

        /// <summary>The working folder of the program.</summary>
        public IComparablePath ExecutionDirectory { get; set; }

        /// <summary>Shows the setup's branding logo, a file relative to the program, when it has one.</summary>
        public void SetBrandingLogo(InstallerSetup setupConfiguration)
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setupConfiguration.BrandingLogo?.NormalizedPath ?? string.Empty);
            if (!File.Exists(file))
                return;

            BrandingLogo = new BitmapImage(new Uri(file));
            ShowBrandingLogo = true;
        }
    }
}
