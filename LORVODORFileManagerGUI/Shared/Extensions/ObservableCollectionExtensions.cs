using System.Collections.ObjectModel;

namespace LORVODOR.FileManager.GUI.Shared.Extensions;

public static class ObservableCollectionExtensions
{
    /// <summary>
    /// Sorts in place by moving items, so a list already in order raises no change.
    /// </summary>
    public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
    {
        var sorted = collection.ToList();
        sorted.Sort(comparison);
        for (var i = 0; i < sorted.Count; i++)
        {
            var index = collection.IndexOf(sorted[i]);
            if (index != i) collection.Move(index, i);
        }
    }
}
