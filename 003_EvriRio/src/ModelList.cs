/*
 * Holds IModel items and subscribes to each item's AttributeChanged while the item is in the list.
 * It relays structural changes as ListChanged and item attribute changes as
 * ListItemPropertyChanged, with the item's index. Helpers sum, assign, search and sort by
 * attribute name. A culture-aware string comparer supports sorting, and a generic list gives typed
 * access with no event wiring.
 */
using System;
using System.Collections;

namespace EvriRio
{
	[Serializable]
	public class ModelList : CollectionBase
	{
		public IModel this[int index]
		{
			get { return (IModel)(List[index]); }
		}

		public void Add(IModel model)
		{
			List.Add(model);
		}
		public void AddRange(ModelList other)
		{
			foreach (IModel model in other) List.Add(model);
		}
		public int IndexOf(IModel model)
		{
			return List.IndexOf(model);
		}
		public bool Contains(IModel model)
		{
			return List.Contains(model);
		}

		public void Remove(IModel model)
		{
			List.Remove(model);
		}
		public void Insert(int index, IModel model)
		{
			List.Insert(index, model);
		}

		protected override void OnClear()
		{
			// Handlers must be detached here, because OnClearComplete no longer sees the items. A
			// newly created delegate with the same target and method matches the one that was
			// added, so -= removes it.
			foreach (var m in this.List) ((IModel)(m)).AttributeChanged -= new ModelAttributeChangedEventHandler(model_PropertyChanged);
			base.OnClear();
		}
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			onListChanged();
		}
		protected override void OnInsertComplete(int index, object value)
		{
			// Add, Insert and AddRange all go through List, so each insertion subscribes exactly
			// once. A model added twice is subscribed twice and raises item events twice.
			base.OnInsertComplete(index, value);
			((IModel)value).AttributeChanged += new ModelAttributeChangedEventHandler(model_PropertyChanged);
			onListChanged();
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			((IModel)value).AttributeChanged -= new ModelAttributeChangedEventHandler(model_PropertyChanged);
			onListChanged();
		}
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			// Setting an item through the IList indexer moves the subscription from the replaced
			// model to the new one.
			base.OnSetComplete(index, oldValue, newValue);
			IModel oldModel = (IModel)oldValue;
			IModel newModel = (IModel)newValue;
			oldModel.AttributeChanged -= new ModelAttributeChangedEventHandler(model_PropertyChanged);
			newModel.AttributeChanged += new ModelAttributeChangedEventHandler(model_PropertyChanged);
			onListChanged();
		}

		private void model_PropertyChanged(IModel sender, string attributeName)
		{
			// IndexOf returns the first position, so a model held twice always reports its
			// earliest index.
			this.onListItemPropertyChanged(this.IndexOf(sender), attributeName);
		}
		protected virtual void onListChanged()
		{
			if (ListChanged != null) ListChanged(this);
		}
		protected virtual void onListItemPropertyChanged(int index, string propertyName)
		{
			if (ListItemPropertyChanged != null) ListItemPropertyChanged(this, index, propertyName);
		}
		public event ModelListChangedEventHandler ListChanged;
		public event ModelListItemPropertyChangedEventHandler ListItemPropertyChanged;

        public decimal SumOf(string propertyName)
        {
            // Starts at zero, so an empty list sums to 0.
            decimal ret = new decimal();
            foreach (IModel model in this)
            {
                ret += Cv.ToDecimal(model[propertyName]);
            }
            return ret;
        }

        public void AssignAll(string propertyName, string value)
        {
            foreach (IModel model in this)
            {
                model[propertyName] = value;
            }
        }
		public void AssignAll(string propertyName, decimal value)
		{
			foreach (IModel model in this)
			{
				model[propertyName] = value;
			}
		}
		public void AssignAll(string propertyName, int value)
		{
			foreach (IModel model in this)
			{
				model[propertyName] = value;
			}
		}


		public int GetLongestLength(string propertyName)
		{
			int ret = 0;
			foreach (IModel model in this)
			{
				// The length is measured on the Cv string form of each value, and an empty list
				// gives 0.
				ret = Math.Max(ret, Cv.ToString(model[propertyName]).Length);
			}
			return ret;
		}

		public IModel FindModelHaving(string propertyName, string value)
		{
			// Returns the first match in list order, or null if none matches. Both sides are
			// compared after Cv conversion.
			foreach (IModel m in this)
				if (Cv.ToString(m[propertyName]) == value)
					return m;
			return null;
		}
		public IModel FindModelHaving(string propertyName, int value)
		{
			foreach (IModel m in this)
				if (Cv.ToInteger(m[propertyName]) == value)
					return m;
			return null;
		}
		public IModel FindModelHaving(string propertyName, decimal value)
		{
			foreach (IModel m in this)
				if (Cv.ToDecimal(m[propertyName]) == value)
					return m;
			return null;
		}

		public override string ToString()
		{
			return "ModelList [" + this.Count + " items]";
		}


		public void Sort(IComparer comparer)
		{
			// Sorting InnerList directly skips the CollectionBase hooks, so no ListChanged is
			// raised and subscriptions stay as they are.
			InnerList.Sort(comparer);
		}
		public void Sort(string propertyName)
		{
			InnerList.Sort(new ModelListModelPropertyComparer(propertyName));
		}
	}

	public class ModelListModelPropertyComparer : IComparer
	{
		private string propertyName;
		public ModelListModelPropertyComparer(string propertyName)
		{
			this.propertyName = propertyName;
		}
		public int Compare(object x, object y)
		{
			object xx = ((IModel)x)[propertyName];
			object yy = ((IModel)y)[propertyName];
            // Two DateTime values compare chronologically. Anything else compares as
            // culture-sensitive text, so "10" sorts before "9".
            if (xx is DateTime && yy is DateTime)
                return ((DateTime)xx).CompareTo((DateTime)yy);
			return Cv.ToString(xx).CompareTo(Cv.ToString(yy));
		}
	}



	/// <summary>
	/// This generic list only adds typed access; it subscribes to nothing and raises no events.
	/// </summary>
	public class ModelList<ModelType> : CollectionBase
	{
		public ModelType this[int index]
		{
			get { return (ModelType)(List[index]); }
		}
		public void Add(ModelType model)
		{
			List.Add(model);
		}
		public int IndexOf(ModelType model)
		{
			return List.IndexOf(model);
		}
		public void Remove(ModelType model)
		{
			List.Remove(model);
		}
	}
}
