/*
 * Holds value descriptions in order and mirrors them in a dictionary keyed by exact,
 * case-sensitive name. The CollectionBase completion hooks keep that dictionary in step on each
 * insert, replace, remove and clear, so name lookups and PropertyExists follow the list.
 */
using System;
using System.Collections.Generic;

namespace EvriRio
{
    public class ModelMetaData : System.Collections.CollectionBase
    {
		private Dictionary<string, ValueMetaData> dataByName = new Dictionary<string, ValueMetaData>();

		public void Add (ValueMetaData item)
		{
			List.Add(item);
		}

		public new ValueMetaData this[int index]
		{
			get { return (ValueMetaData)List[index]; }
		}

		public ValueMetaData this[string name]
		{
			get { return dataByName.ContainsKey(name) ? dataByName[name] : null; }
		}

		public void Remove (ValueMetaData item)
		{
			List.Remove(item);
		}

		public int IndexOf (ValueMetaData item)
		{
			return List.IndexOf(item);
		}

		public bool PropertyExists (string name)
		{
			return dataByName.ContainsKey(name);
		}

		protected override void OnClear()
		{
			base.OnClear();

			dataByName.Clear();
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);

			// With duplicate names, the dictionary points to the last item inserted.
			dataByName[((ValueMetaData)value).Name] = (ValueMetaData)value;
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);

			dataByName.Remove(((ValueMetaData)value).Name);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);

			dataByName.Remove(((ValueMetaData)oldValue).Name);
			// The old name is removed first, so a replacement that keeps the same name ends up
			// mapped to the new item.
			dataByName[((ValueMetaData)newValue).Name] = (ValueMetaData)newValue;
		}
    }
}
