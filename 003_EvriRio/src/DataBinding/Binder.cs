/*
 * Keeps UI-side listeners in step with a bound object or list. ReflectionBinder holds one data
 * source, re-raises its INotifyPropertyChanged or IModel change events as its own PropertyChanged,
 * and reads or writes properties by name. For that it tries ISupportsNamedProperties first, then
 * IModel, then plain reflection. ReflectionListBinder holds one list, follows its collection
 * changes and each item's property changes, and re-raises them as CollectionChanged and
 * CollectionItemChanged with the item's index. Both binders detach from the previous source inside
 * Bind before attaching to the new one, and bracket that with Before/After events. Test drives
 * both binders against BindTest objects, a BindableList and a ModelBase.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;

namespace EvriRio.DataBinding
{
    /// <summary>
    /// Base for models that announce their own changes; subclasses call onPropertyChanged from
    /// setters after storing the new value.
    /// </summary>
    public class BindableBase : IBindable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void onPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class BindableList<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Adds one item at a time, so every item raises its own Add notification and a bound
        /// ReflectionListBinder subscribes to each one as it arrives.
        /// </summary>
        public void AddRange(IList<T> list)
        {
            foreach (T t in list)
                this.Add(t);
        }

        /// <summary>
        /// Copies the current contents into a new array in index order; later changes to the list
        /// do not show in the array.
        /// </summary>
        public T[] ToArray()
        {
            T[] ret = new T[this.Count];
            for (int i = 0; i < this.Count; i++)
                ret[i] = this[i];
            return ret;
        }

        public List<T> ToList()
        {
            var ret = new List<T>();
            foreach (T t in this)
                ret.Add(t);
            return ret;
        }

        /// <summary>
        /// Returns this same instance, not a copy, so changes made through the result raise the
        /// collection's notifications.
        /// </summary>
        public IList<T> ToIList()
        {
            return this;
        }
    }

    public class ReflectionListBinder : INotifyCollectionChanged
    {
        /// <summary>
        /// The bound list, or null when nothing is bound; every member that reads it checks for
        /// null first.
        /// </summary>
        private System.Collections.IList dataSource;
        /// <summary>
        /// Cached indexer of dataSource's runtime type; onAfterBind and onAfterUnbind clear it so
        /// an indexer found on one source type is never used on another.
        /// </summary>
        private PropertyInfo indexerProperty;
        /// <summary>
        /// Every item whose PropertyChanged this binder has joined; kept so the handlers can be
        /// detached even after the items have left the list.
        /// </summary>
        private List<INotifyPropertyChanged> subscribedItems = new List<INotifyPropertyChanged>();

        public System.Collections.IList DataSource
        {
            get { return dataSource; }
        }

        /// <summary>
        /// Any previous source is unbound first, so at most one source is followed at a time. A
        /// source that implements INotifyCollectionChanged takes that branch even if it is also a
        /// ModelList.
        /// </summary>
        public void Bind(System.Collections.IList target)
        {
            if (dataSource != null)
                Unbind();
            onBeforeBind();
            dataSource = target;
            if (dataSource is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)dataSource).CollectionChanged += notifyCollectionChanged_CollectionChanged;
                // Items already in the list when binding would otherwise never report their
                // property changes; only later additions arrive through NewItems.
                subscribeAllItems();
            }
            else if (dataSource is ModelList)
            {
                ((ModelList)dataSource).ListChanged += modelList_ListChanged;
                ((ModelList)dataSource).ListItemPropertyChanged += modelList_ListItemPropertyChanged;
            }
            onAfterBind();
        }

        /// <summary>
        /// Old items are detached before new ones are attached, so a Replace of an item with itself
        /// leaves exactly one subscription. The original event args are then forwarded unchanged.
        /// </summary>
        private void notifyCollectionChanged_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (object o in e.OldItems)
                {
                    unsubscribeItem(o);
                }
            if (e.NewItems != null)
                foreach (object o in e.NewItems)
                {
                    subscribeItem(o);
                }
            // ObservableCollection.Clear raises Reset without OldItems, so the saved subscription
            // list is the only way to detach the removed items before re-subscribing whatever is
            // in the list now.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                unsubscribeAllItems();
                subscribeAllItems();
            }
            onCollectionChanged(e);
        }

        private void subscribeItem(object o)
        {
            // Items that do not implement INotifyPropertyChanged are skipped and never reach
            // subscribedItems. An item present twice is subscribed twice, and each removal undoes
            // one of those.
            var n = o as INotifyPropertyChanged;
            if (n == null)
                return;
            n.PropertyChanged += notifyCollectionChanged_ItemPropertyChanged;
            subscribedItems.Add(n);
        }

        private void unsubscribeItem(object o)
        {
            var n = o as INotifyPropertyChanged;
            if (n == null)
                return;
            n.PropertyChanged -= notifyCollectionChanged_ItemPropertyChanged;
            subscribedItems.Remove(n);
        }

        private void subscribeAllItems()
        {
            if (dataSource == null)
                return;
            foreach (object o in dataSource)
                subscribeItem(o);
        }

        private void unsubscribeAllItems()
        {
            foreach (var n in subscribedItems)
                n.PropertyChanged -= notifyCollectionChanged_ItemPropertyChanged;
            subscribedItems.Clear();
        }

        private void notifyCollectionChanged_ItemPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Reports the first index of the sender in the list. The index is -1 when the binder
            // is unbound or the sender is not found.
            int index = -1;
            if (dataSource != null)
                index = dataSource.IndexOf(sender);
            onCollectionItemChanged(index, e);
        }

        /// <summary>
        /// A ModelList change carries no detail, so it is passed on as a Reset and listeners must
        /// reread the whole list.
        /// </summary>
        private void modelList_ListChanged(ModelList sender)
        {
            onCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void modelList_ListItemPropertyChanged(ModelList sender, int index, string propertyName)
        {
            onCollectionItemChanged(index, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises BeforeUnbind and AfterUnbind even when nothing is bound; the unsubscriptions
        /// match the branch Bind took for the same source type.
        /// </summary>
        public void Unbind()
        {
            onBeforeUnbind();
            if (dataSource is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)dataSource).CollectionChanged -= notifyCollectionChanged_CollectionChanged;
                unsubscribeAllItems();
            }
            else if (dataSource is ModelList)
            {
                ((ModelList)dataSource).ListChanged -= modelList_ListChanged;
                ((ModelList)dataSource).ListItemPropertyChanged -= modelList_ListItemPropertyChanged;
            }
            dataSource = null;
            onAfterUnbind();
        }

        public event EventHandler BeforeBind;
        public event EventHandler AfterBind;
        public event EventHandler BeforeUnbind;
        public event EventHandler AfterUnbind;
        protected void onBeforeBind()
        {
            if (BeforeBind != null)
                BeforeBind.Invoke(this, EventArgs.Empty);
        }
        protected void onAfterBind()
        {
            if (AfterBind != null)
                AfterBind.Invoke(this, EventArgs.Empty);
            indexerProperty = null;
        }
        protected void onBeforeUnbind()
        {
            if (BeforeUnbind != null)
                BeforeUnbind.Invoke(this, EventArgs.Empty);
        }
        protected void onAfterUnbind()
        {
            if (AfterUnbind != null)
                AfterUnbind.Invoke(this, EventArgs.Empty);
            indexerProperty = null;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event NotifyCollectionItemPropertyChangedEventHandler CollectionItemChanged;
        private void onCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged.Invoke(this, e);
        }
        private void onCollectionItemChanged(int index, PropertyChangedEventArgs e)
        {
            if (CollectionItemChanged != null)
                CollectionItemChanged.Invoke(this, index, e);
        }

        /// <summary>
        /// Looks up a public Count property by reflection on every call. Zero when unbound, and an
        /// exception when Count is missing or is not an int.
        /// </summary>
        public int Count
        {
            get
            {
                if (dataSource == null)
                    return 0;
                var p = dataSource.GetType().GetProperty("Count");
                if (p == null)
                    throw new Exception("ReflectionListBinder: data source does not implement the Count property");
                if (p.PropertyType != typeof(int))
                    throw new Exception("ReflectionListBinder: data source's Count type is \"" + p.PropertyType.ToString() + "\", not int");
                return (int)p.GetValue(dataSource, null);
            }
        }

        /// <summary>
        /// Uses the first public instance property that has index parameters, such as Item on
        /// List&lt;T&gt;, and calls it with one int argument. The result is null when unbound, and
        /// an exception is thrown when the type has no indexer.
        /// </summary>
        public object this[int index]
        {
            get
            {
                if (dataSource == null)
                    return null;
                if (indexerProperty == null)
                {
                    foreach (var p in dataSource.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                        if (p.GetIndexParameters().Length > 0)
                        {
                            indexerProperty = p;
                            break;
                        }
                    if (indexerProperty == null)
                        throw new Exception("ReflectionListBinder: Indexer not found for type \"" + dataSource.GetType().ToString() + "\"");
                }
                return indexerProperty.GetValue(dataSource, new object[] { index });
            }
        }

        /// <summary>
        /// Fetches the element through the indexer and sets the named property by plain reflection
        /// on the element's runtime type. It does not go through ISupportsNamedProperties or IModel
        /// as ReflectionBinder's helpers do, and it throws on a null element or an unknown name.
        /// </summary>
        public void SetItemProperty(int index, string propertyName, object value)
        {
            var obj = this[index];
            if (obj == null)
                throw new Exception("ReflectionListBinder.SetProperty(): element is null");
            var prop = obj.GetType().GetProperty(propertyName);
            if (prop == null)
                throw new Exception("ReflectionListBinder.SetProperty(): property not found");
            prop.SetValue(obj, value, null);
        }

        /// <summary>
        /// Mirror of SetItemProperty: same element lookup, same reflection path and same
        /// exceptions, returning the property's value.
        /// </summary>
        public object GetItemProperty(int index, string propertyName)
        {
            var obj = this[index];
            if (obj == null)
                throw new Exception("ReflectionListBinder.GetProperty(): element is null");
            var prop = obj.GetType().GetProperty(propertyName);
            if (prop == null)
                throw new Exception("ReflectionListBinder.GetProperty(): property not found");
            return prop.GetValue(obj, null);
        }
    }

    /// <summary>
    /// Follows a single object. The instance accessors pass dataSource to the static helpers, so
    /// calling them while unbound throws the helpers' null-object exception.
    /// </summary>
    public class ReflectionBinder : IBindable
    {
        private const bool supportIModelTemporarily = true;
        private object dataSource;

        public object DataSource { get { return dataSource; } }

        /// <summary>
        /// An INotifyPropertyChanged source is preferred over IModel when it implements both;
        /// Unbind checks in the same order so the matching handler is removed.
        /// </summary>
        public void Bind(object target)
        {
            if (dataSource != null)
                Unbind();
            onBeforeBind();
            dataSource = target;
            if (dataSource is INotifyPropertyChanged)
                ((INotifyPropertyChanged)dataSource).PropertyChanged += notifyPropertyChanged_PropertyChanged;
            else if (dataSource is IModel)
                ((IModel)dataSource).AttributeChanged += imodel_PropertyChanged;
            onAfterBind();
        }

        private void imodel_PropertyChanged(IModel sender, string attributeName)
        {
            onPropertyChanged(attributeName);
        }

        private void notifyPropertyChanged_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            onPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Unlike ReflectionListBinder.Unbind, this returns early when nothing is bound, so no
        /// Before/After unbind events fire in that case.
        /// </summary>
        public void Unbind()
        {
            if (dataSource == null)
                return;
            onBeforeUnbind();
            if (dataSource is INotifyPropertyChanged)
                ((INotifyPropertyChanged)dataSource).PropertyChanged -= notifyPropertyChanged_PropertyChanged;
            else if (dataSource is IModel)
                ((IModel)dataSource).AttributeChanged -= imodel_PropertyChanged;
            dataSource = null;
            onAfterUnbind();
        }

        public event EventHandler BeforeBind;
        public event EventHandler AfterBind;
        public event EventHandler BeforeUnbind;
        public event EventHandler AfterUnbind;
        protected void onBeforeBind()
        {
            if (BeforeBind != null)
                BeforeBind.Invoke(this, EventArgs.Empty);
        }
        protected void onAfterBind()
        {
            if (AfterBind != null)
                AfterBind.Invoke(this, EventArgs.Empty);
        }
        protected void onBeforeUnbind()
        {
            if (BeforeUnbind != null)
                BeforeUnbind.Invoke(this, EventArgs.Empty);
        }
        protected void onAfterUnbind()
        {
            if (AfterUnbind != null)
                AfterUnbind.Invoke(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool PropertyExists(string propertyName)
        {
            return PropertyExists(dataSource, propertyName);
        }
        public Type GetPropertyType(string propertyName)
        {
            return GetPropertyType(dataSource, propertyName);
        }
        public string[] GetPropertiesNames()
        {
            return GetPropertiesNames(dataSource);
        }
        public object GetPropertyValue(string propertyName)
        {
            return GetPropertyValue(dataSource, propertyName);
        }
        public void SetPropertyValue(string propertyName, object value)
        {
            SetPropertyValue(dataSource, propertyName, value);
        }

        /// <summary>
        /// An IModel that reports the name is accepted at once. Otherwise the check falls through
        /// to reflection, so a CLR property on a model class also counts as existing.
        /// </summary>
        public static bool PropertyExists(object obj, string propertyName)
        {
            if (obj == null)
                throw new Exception("Binder.GetPropertyType(): obj is null");
            if (obj is ISupportsNamedProperties)
                return ((ISupportsNamedProperties)obj).PropertyExists(propertyName);
            if (obj is IModel && ((IModel)obj).PropertyExists(propertyName))
                return true;
            return obj.GetType().GetProperty(propertyName) != null;
        }

        /// <summary>
        /// For IModel the model's own answer is returned without a reflection fallback. For plain
        /// objects an unknown name throws rather than returning null.
        /// </summary>
        public static Type GetPropertyType(object obj, string propertyName)
        {
            if (obj == null)
                throw new Exception("Binder.GetPropertyType(): obj is null");
            if (obj is ISupportsNamedProperties)
                return ((ISupportsNamedProperties)obj).GetPropertyType(propertyName);
            if (obj is IModel)
                return ((IModel)obj).GetPropertyType(propertyName);
            var p = obj.GetType().GetProperty(propertyName);
            if (p == null)
                throw new Exception("Binder.GetPropertyType(): property \"" + propertyName + "\" not found in type \"" + obj.GetType().ToString() + "\"");
            return p.PropertyType;
        }

        /// <summary>
        /// The reflection path lists every public instance property, including read-only and
        /// indexed ones.
        /// </summary>
        public static string[] GetPropertiesNames(object obj)
        {
            if (obj == null)
                throw new Exception("Binder.GetPropertyType(): obj is null");
            if (obj is ISupportsNamedProperties)
                return ((ISupportsNamedProperties)obj).GetPropertiesNames();
            if (obj is IModel)
                return ((IModel)obj).GetPropertiesNames();
            var ret = new List<string>();
            foreach (PropertyInfo p in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                ret.Add(p.Name);
            return ret.ToArray();
        }

        /// <summary>
        /// Any IModel counts as writable for any name. For plain objects an unknown name gives
        /// false rather than an exception, which lets CopyProperties skip it quietly.
        /// </summary>
        public static bool IsPropertyWritable(object obj, string propertyName)
        {
            if (obj == null)
                throw new Exception("Binder.GetPropertyType(): obj is null");
            if (obj is ISupportsNamedProperties)
                return ((ISupportsNamedProperties)obj).IsPropertyWritable(propertyName);
            if (obj is IModel)
                return true;
            var p = obj.GetType().GetProperty(propertyName);
            if (p == null)
                return false;
            return p.CanWrite;
        }

        /// <summary>
        /// A name missing from an IModel gives null, while a name missing from a plain object
        /// throws.
        /// </summary>
        public static object GetPropertyValue(object obj, string propertyName)
        {
            if (obj == null)
                throw new Exception("Binder.GetPropertyType(): obj is null");
            if (obj is ISupportsNamedProperties)
                return ((ISupportsNamedProperties)obj).GetPropertyValue(propertyName);
            if (obj is IModel)
            {
                if (((IModel)obj).PropertyExists(propertyName))
                    return ((IModel)obj)[propertyName];
                else
                    return null;
            }
            var p = obj.GetType().GetProperty(propertyName);
            if (p == null)
                throw new Exception("Binder.GetProperty(): property \"" + propertyName + "\" not found in type \"" + obj.GetType().ToString() + "\"");
            return p.GetValue(obj, null);
        }

        /// <summary>
        /// Assignment to an IModel goes through its string indexer with no existence check. For
        /// plain objects a missing property throws, and a type mismatch fails inside
        /// PropertyInfo.SetValue.
        /// </summary>
        public static void SetPropertyValue(object obj, string propertyName, object value)
        {
            if (obj == null)
                throw new Exception("Binder.GetPropertyType(): obj is null");
            if (obj is ISupportsNamedProperties)
            {
                ((ISupportsNamedProperties)obj).SetPropertyValue(propertyName, value);
                return;
            }
            if (obj is IModel)
            {
                ((IModel)obj)[propertyName] = value;
                return;
            }
            var p = obj.GetType().GetProperty(propertyName);
            if (p == null)
                throw new Exception("Binder.SetProperty(): property \"" + propertyName + "\" not found in type \"" + obj.GetType().ToString() + "\"");
            p.SetValue(obj, value, null);
        }

        /// <summary>
        /// When both sides are IModel the model's own CopyFrom does the work. Otherwise each source
        /// name is copied only if the target has it and can write it, so extra names on either side
        /// are ignored. A null source throws from GetPropertiesNames.
        /// </summary>
        public static void CopyProperties(object source, object target)
        {
            if (source is IModel && target is IModel)
            {
                ((IModel)target).CopyFrom((IModel)source);
                return;
            }
            foreach (var pName in GetPropertiesNames(source))
                if (PropertyExists(target, pName) && IsPropertyWritable(target, pName))
                {
                    var val = GetPropertyValue(source, pName);
                    SetPropertyValue(target, pName, val);
                }
        }
    }

    public class Test
    {
        /// <summary>
        /// Exercises both binders end to end; the handlers it attaches are empty, so it only shows
        /// that the calls complete.
        /// </summary>
        public static void Run()
        {
            var binder = new ReflectionBinder();
            binder.BeforeBind += binder_BeforeBind;
            binder.AfterBind += binder_AfterBind;
            binder.BeforeUnbind += binder_BeforeUnbind;
            binder.AfterUnbind += binder_AfterUnbind;
            binder.PropertyChanged += binder_PropertyChanged;

            var lbinder = new ReflectionListBinder();
            lbinder.BeforeBind += listBinder_BeforeBind;
            lbinder.AfterBind += listBinder_AfterBind;
            lbinder.BeforeUnbind += listBinder_BeforeUnbind;
            lbinder.AfterUnbind += listBinder_AfterUnbind;
            lbinder.CollectionChanged += listBinder_CollectionChanged;
            lbinder.CollectionItemChanged += listBinder_CollectionItemChanged;

            var bindTest = new BindTest();
            binder.Bind(bindTest);
            binder.GetPropertiesNames();
            binder.GetPropertyType("Str");
            binder.GetPropertyType("Dt");
            binder.GetPropertyType("Integer");
            binder.GetPropertyType("Dec");
            binder.GetPropertyType("Bool");
            binder.GetPropertyValue("Str");
            binder.GetPropertyValue("Dt");
            binder.GetPropertyValue("Integer");
            binder.GetPropertyValue("Dec");
            binder.GetPropertyValue("Bool");
            var list = new BindableList<BindTest>();
            lbinder.Bind(list);
            // Added after Bind, so the item is subscribed through NewItems. Setting Integer and Dt
            // below then reaches CollectionItemChanged with index 0.
            list.Add(bindTest);
            int count = lbinder.Count;
            object oo = lbinder[0];
            lbinder.GetItemProperty(0, "Dt");
            list[0].Integer = 123;
            list[0].Dt = DateTime.Today;

            var imodel = new ModelBase();
            // Binding again detaches the binder from bindTest first, so later changes to bindTest
            // no longer reach binder.PropertyChanged.
            binder.Bind(imodel);
            imodel["foo"] = "bar";
            imodel["invdte"] = DateTime.Now;
            imodel["invno"] = 19;
            imodel["total"] = 100m;
            imodel["printed"] = true;
            binder.GetPropertiesNames();
            binder.GetPropertyType("foo");
            binder.GetPropertyType("invdte");
            binder.GetPropertyType("invno");
            binder.GetPropertyType("total");
            binder.GetPropertyType("printed");
            binder.GetPropertyValue("foo");
            binder.GetPropertyValue("invdte");
            binder.GetPropertyValue("invno");
            binder.GetPropertyValue("total");
            binder.GetPropertyValue("printed");
        }

        private static void listBinder_CollectionItemChanged(object sender, int index, PropertyChangedEventArgs e)
        {
        }

        private static void listBinder_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private static void listBinder_AfterUnbind(object sender, EventArgs e)
        {
        }

        private static void listBinder_BeforeUnbind(object sender, EventArgs e)
        {
        }

        private static void listBinder_AfterBind(object sender, EventArgs e)
        {
        }

        private static void listBinder_BeforeBind(object sender, EventArgs e)
        {
        }

        private static void binder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private static void binder_AfterUnbind(object sender, EventArgs e)
        {
        }

        private static void binder_BeforeUnbind(object sender, EventArgs e)
        {
        }

        private static void binder_AfterBind(object sender, EventArgs e)
        {
        }

        private static void binder_BeforeBind(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// Each setter stores the value and then notifies with no equality check, so assigning the
    /// current value still raises PropertyChanged.
    /// </summary>
    public class BindTest : BindableBase
    {
        string str;
        DateTime dt;
        int i;
        decimal d;
        bool b;

        public string Str
        {
            get { return str; }
            set { str = value; onPropertyChanged("Str"); }
        }

        public DateTime Dt
        {
            get { return dt; }
            set { dt = value; onPropertyChanged("Dt"); }
        }

        public int Integer
        {
            get { return i; }
            set { i = value; onPropertyChanged("Integer"); }
        }

        public decimal Dec
        {
            get { return d; }
            set { d = value; onPropertyChanged("Dec"); }
        }

        public bool Bool
        {
            get { return b; }
            set { b = value; onPropertyChanged("Bool"); }
        }

        public void Change()
        {
            Str = "i can change, i swear!";
        }

        /// <summary>
        /// A null str is shown as "(null)" so the text never has an empty pair of quotes where a
        /// value is missing.
        /// </summary>
        public override string ToString()
        {
            return "BindTest, str=\"" + (str == null ? "(null)" : str) + "\"";
        }
    }

    class FormModel : BindableBase
    {
        private string item;
        private decimal qty;

        public string Item
        {
            get { return item; }
            set { item = value; onPropertyChanged("Item"); }
        }

        public decimal Qty
        {
            get { return qty; }
            set { qty = value; onPropertyChanged("Qty"); }
        }
    }
}
