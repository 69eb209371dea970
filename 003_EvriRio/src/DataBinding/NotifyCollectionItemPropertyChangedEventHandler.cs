/*
 * Reports a property change on the collection item at a given index.
 */
using System.ComponentModel;

namespace EvriRio.DataBinding
{
    public delegate void NotifyCollectionItemPropertyChangedEventHandler (object sender, int index, PropertyChangedEventArgs e);
}
