// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System;
using System.ComponentModel;

namespace IxveNor.Setup.Controls.Models
{
    /// <summary>A text with the function that makes it in the current language.</summary>
    public class TranslatableText : INotifyPropertyChanged
    {
        private readonly Func<string> source;

        public TranslatableText(Func<string> source)
        {
            this.source = source;
            Text = source();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text { get; private set; }

        public void Translate()
        {
            Text = source();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
        }
    }
}
