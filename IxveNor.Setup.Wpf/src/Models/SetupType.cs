/*
 * Plain bindable data for one selectable setup type: icon, name, two description texts, the
 * command that selects it, and whether it is the last entry.
 */
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using System.Windows.Input;

namespace IxveNor.Setup.Wpf.Models
{
    public class SetupType : ISetupType
    {
        public string Icon { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string AdditionalDescription { get; set; }

        public ICommand SelectSetupTypeCommand { get; set; }

        public bool IsLastType
        {
            get;
            set;
        }
    }
}
