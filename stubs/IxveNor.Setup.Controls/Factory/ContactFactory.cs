// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System.Windows.Controls;
using System.Windows.Documents;
using IxveNor.Setup.Controls.Factory.Interfaces;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Controls.Factory
{
    /// <summary>Writes the sidebar's contact lines into the text block, one a line.</summary>
    public class ContactFactory : IContactFactory
    {
        public void CreateContact(TextBlock kontaktTextBlock, Sidebar sidebar, Icons icons)
        {
            kontaktTextBlock.Inlines.Clear();
            foreach (var line in sidebar.Lines)
            {
                if (kontaktTextBlock.Inlines.Count > 0)
                    kontaktTextBlock.Inlines.Add(new LineBreak());
                kontaktTextBlock.Inlines.Add(new Run(line.Text));
            }
        }
    }
}

namespace IxveNor.Setup.Controls.Factory.Interfaces
{
    public interface IContactFactory
    {
        void CreateContact(TextBlock kontaktTextBlock, Sidebar sidebar, Icons icons);
    }
}
