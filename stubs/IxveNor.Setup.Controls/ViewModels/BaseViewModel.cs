// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxveNor.Setup.Controls.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Every binding reads its value again, so texts follow the new language.</summary>
        public virtual void OnLanguageChanged()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
