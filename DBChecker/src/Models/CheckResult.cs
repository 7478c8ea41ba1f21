using System.Collections.ObjectModel;

namespace DBChecker.Models
{
    /// <summary>
    /// Findings of one database; the collections notify on Add, which the counters of the results
    /// page count.
    /// </summary>
    public class CheckResult
    {
        public string DatabaseName { get; set; }

        public ObservableCollection<string> Errors { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> Warnings { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> Hints { get; } = new ObservableCollection<string>();
    }
}
