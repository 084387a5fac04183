/*
 * Lists the names of the project's resource entries in sorted order, in an observable collection.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Helper
{
    public class callResources
    {
        // the names of all entries of Properties.Resources, sorted
        public static ObservableCollection<string> callAllResources()
        {
            var resourceSet = Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
            // Ordinal order compares character codes, so case is not folded and Cyrillic names
            // sort after Latin ones that share a prefix.
            var names = resourceSet.Cast<DictionaryEntry>().Select(entry => entry.Key.ToString()).OrderBy(name => name, System.StringComparer.Ordinal);
            return new ObservableCollection<string>(names);
        }
    }
}
