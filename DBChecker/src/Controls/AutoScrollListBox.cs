using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Media;

namespace DBChecker.Controls;

/// <summary>
/// ListBox that scrolls to its end whenever items are added, so the newest entry is in view.
/// </summary>
public class AutoScrollListBox : ListBox
{
    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnItemsChanged(e);

        // Scrolls the template's ScrollViewer rather than ScrollIntoView, which would find the
        // first of several equal log lines.
        if (e.Action == NotifyCollectionChangedAction.Add
            && VisualTreeHelper.GetChildrenCount(this) > 0
            && VisualTreeHelper.GetChild(this, 0) is Border { Child: ScrollViewer scrollViewer })
        {
            scrollViewer.ScrollToEnd();
        }
    }
}
