// Stand-in for the maker's translation library IxveNor.Translation (not part of this repository).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxveNor.Translation.Text;

namespace IxveNor.Translation.Wpf
{
    /// <summary>Binding source of a {TT} text: raises PropertyChanged for Value when the language changes.</summary>
    public class TranslationSource : INotifyPropertyChanged
    {
        // Weak, so that a source of a closed view is not kept alive by the static event.
        private static readonly List<WeakReference<TranslationSource>> Sources = new List<WeakReference<TranslationSource>>();

        static TranslationSource()
        {
            Uebersetzung.LanguageChanged += (sender, args) =>
            {
                lock (Sources)
                {
                    foreach (var reference in Sources)
                    {
                        if (reference.TryGetTarget(out var source))
                            source.PropertyChanged?.Invoke(source, new PropertyChangedEventArgs(nameof(Value)));
                    }
                }
            };
        }

        public TranslationSource(string text, TTDecorator decorator)
        {
            Text = text;
            Decorator = decorator;
            lock (Sources)
            {
                Sources.RemoveAll(reference => !reference.TryGetTarget(out _));
                Sources.Add(new WeakReference<TranslationSource>(this));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text { get; }

        public TTDecorator Decorator { get; }

        public object Value => Translate(Text, Decorator);

        public string Translate(string text, TTDecorator decorator)
        {
            return decorator == TTDecorator.Doppelpunkt ? Uebersetzung.DoppelpunktTT(text) : Uebersetzung.TT(text);
        }
    }
}
