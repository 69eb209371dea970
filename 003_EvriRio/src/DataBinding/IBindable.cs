using System.ComponentModel;

namespace EvriRio.DataBinding
{
    /// <summary>
    /// An object the binders can bind to: it reports the changes of its properties by name.
    /// </summary>
    public interface IBindable : INotifyPropertyChanged
    {
    }
}
