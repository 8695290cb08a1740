/*
 * Observable collection of Inline elements that adds no members of its own.
 */
using System.Collections.ObjectModel;
using System.Windows.Documents;

namespace CSBA
{
    public class InlineObservableCollection : ObservableCollection<Inline>
    {
    }
}
