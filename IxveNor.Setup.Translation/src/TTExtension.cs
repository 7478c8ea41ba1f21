/*
 * XAML markup extension supplying branded translations. On a dependency property it returns a
 * binding to a TranslationSource; on any other target it returns a string translated once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using IxveNor.Translation.Text;
using IxveNor.Translation.Wpf;

namespace IxveNor.Setup.Translation {
    public class TTExtension : IxveNor.Translation.Wpf.TTExtension {
        public TTExtension(string text) : base(text) { }
        
        public override object ProvideValue(IServiceProvider serviceProvider) {
            IProvideValueTarget ipvt = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

            // Without target information, no value is supplied.
            if (ipvt == null)
                return null;
            if (ipvt.TargetProperty is DependencyProperty) {
    
                if (ipvt.TargetObject is DependencyObject && DesignerProperties.GetIsInDesignMode((DependencyObject) ipvt.TargetObject)) {
                    // At design time only the text before the first "^°" is kept; text without
                    // that marker stays whole.
                    Text = System.Text.RegularExpressions.Regex.Split(Text, "\\^°")[0];
                }
                return new Binding("Value") {
                    Source = new TranslationSource(Text, Decorator)
                }.ProvideValue(serviceProvider);
            }
            // Fixed string, branded by Uebersetzung.TT, that doesn't update later.
            return Uebersetzung.TT(Text);
        }
    }
}
