/*
 * An observable collection of business objects that subscribes to each item's PropertyChanged
 * while the item is in the list. It relays each change as ItemPropertyChanged, giving the list,
 * the item, its index and the property name.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace EvriRio.Api.BusinessLayer
{
    public class BusinessObjectList<BO> : ObservableCollection<BO> where BO : BusinessObject
    {
        public delegate void ItemPropertyChangedEventHandler(BusinessObjectList<BO> sender, BO item, int index, string propertyName);

        protected override void ClearItems()
        {
            // Unsubscribes all items, since the reset notification carries no old items.
            foreach (BusinessObject item in this)
                item.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (BusinessObject item in e.NewItems)
                    item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);

            if (e.OldItems != null)
                foreach (BusinessObject item in e.OldItems)
                    item.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);

            // Handlers are rewired before the base raises CollectionChanged.
            base.OnCollectionChanged(e);
        }

        private void item_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            onItemPropertyChanged((BO)sender, e.PropertyName);
        }

        // ================================================================

        public event ItemPropertyChangedEventHandler ItemPropertyChanged;
        protected virtual void onItemPropertyChanged(BO item, string propertyName)
        {
            if (ItemPropertyChanged != null)
                ItemPropertyChanged(this, item, IndexOf(item), propertyName);
        }
    }
}
