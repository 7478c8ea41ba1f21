/*
 * Bindable row data for one program shown as a setup result: icon, name, target path, status
 * flags, a start command and a sort order. ToString adds a JSON text form.
 */
using LiteDB;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using JsonSerializer = LiteDB.JsonSerializer;

namespace IxveNor.Setup.Wpf.ViewModels.Controls
{
    public class InstalledProgramViewModel : BaseViewModel, IInstalledProgram
    {
        public InstalledProgramViewModel()
        {
            
        }

        public bool IsLastProduct
        {
            get;
            set;
        }

        public BitmapImage Icon { get; set; }

        public string Name { get; set; }

        public string TargetPath { get; set; }

        public string ExtraInfoText { get; set; }

        public bool HasInstallationError { get; set; }

        public bool ShowStatusLabel { get; set; }

        public bool ShowStartButton { get; set; }

        public ICommand StarteProgrammCommand { get; set; }

        public string Order { get; set; }

        public bool HasHint { get; set; }

        public override string ToString()
        {
            // Only the texts, three status flags and Order are copied into a new instance. Icon,
            // TargetPath and the command therefore stay null, and IsLastProduct and HasHint stay
            // false, before LiteDB's BsonMapper and JsonSerializer turn the copy into a JSON
            // string.
            var viewModel = new InstalledProgramViewModel
            {
                ExtraInfoText = ExtraInfoText,
                HasInstallationError = HasInstallationError,
                ShowStatusLabel = ShowStatusLabel,
                ShowStartButton = ShowStartButton,
                Name = Name,
                Order = Order,
            };

            var doc = BsonMapper.Global.Serialize(viewModel);

            return JsonSerializer.Serialize(doc);
        }
    }
}
