using System;
using System.Collections.Generic;
using System.Collections;

namespace EvriRio
{
	/// <summary>
	/// Authored in other companies with ARTABL, usually conforming to Quarofen
	/// 2002 standards, a primary controlling table has sub-tables, each one
	/// with a different value of the the pinCode field. This helper class describes
	/// the way a main field of a record indicates which is the corresponding subtable,
	/// and also the master's pin code.
	/// This information is generally stored in the PINCODE field of the per company/year
	/// ARTABL table, for each primary table. 
	/// </summary>
	public class SubTableRelation
	{
		/// <summary>
		/// ArtablPinCode is never set by the constructor; callers assign it separately.
		/// </summary>
		public string ArtablPinCode;
		public string LocalFieldName;
		public Enum SubtablePinValue;
		public SubTableRelation(string localFieldName, Enum subtablePinValue)
		{
			LocalFieldName = localFieldName;
			SubtablePinValue = subtablePinValue;
		}
	}

	/// <summary>
	/// Describes the possible way to define sub-tables within ARTABL
	/// </summary>
	public class SubTableRelationsCollection : CollectionBase
	{
		private Hashtable byFieldName = new Hashtable();

		public void Add(SubTableRelation item)
		{
			// A later relation with the same field name replaces the lookup entry, yet both stay
			// in the indexed list.
			byFieldName[item.LocalFieldName] = item;
			List.Add(item);
		}

		public SubTableRelation this[int index]
		{
			get
			{
				return (SubTableRelation) List[index];
			}
		}

		public SubTableRelation this[string fieldName]
		{
			get
			{
				// Returns null for an unknown field name instead of throwing.
				if (byFieldName.ContainsKey(fieldName))
					return (SubTableRelation) byFieldName[fieldName];
				else
					return null;
			}
		}
	}
}
