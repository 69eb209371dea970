/*
 * Holds the choices for a drop-down as a dictionary from stored key to displayed caption. The
 * constructors build it from a caption array, where the keys are positions, or from model list
 * attributes. GetKeyByIndex maps a list position back to a key using the order the keys are
 * enumerated. Longest gives the length of the longest caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvriRio
{
	public class QuarofenDropDownListOptions : Dictionary<string, string>
	{
		public QuarofenDropDownListOptions()
		{

		}

		public QuarofenDropDownListOptions(string[] captions)
		{
			// The keys are the positions as text, so {"Yes","No"} becomes "0"→"Yes" and "1"→"No".
			for (int i = 0; i < captions.Length; i++)
			{
				this[i.ToString()] = captions[i];
			}
		}

		public QuarofenDropDownListOptions(ModelList list, string keyAttribute, string captionAttribute)
		{
			foreach(IModel model in list)
			{
				// The indexer is used, so two models with the same key leave only the later
				// caption.
				this[Cv.ToString( model[keyAttribute]) ]= Cv.ToString(model[captionAttribute]);
			}			
		}

        public QuarofenDropDownListOptions(ModelList list, string keyAttribute, string[] captionAttributes)
        {
            foreach (IModel model in list)
            {
                string caption = string.Empty;
                foreach(string attribute in captionAttributes)
                {
                    // The attribute values are joined with single spaces, and the trailing space
                    // is trimmed. Attributes "A" and "B" give "A B".
                    caption += Cv.ToString(model[attribute]) + " ";
                }
                this[Cv.ToString(model[keyAttribute])] = caption.TrimEnd();
            }
        }

		public void AddRange(QuarofenDropDownListOptions other)
		{
			foreach (string key in other.Keys)
			{
				// An existing key is overwritten by the other set's caption.
				this[key] = other[key];
			}
		}


		public string GetKeyByIndex(int index)
		{
			// A position out of range gives an empty string instead of throwing.
			if (index < 0 || index >= Keys.Count) return string.Empty;
			// ElementAt walks the key collection, so each lookup takes time that grows with the
			// position.
			return Keys.ElementAt<string>(index);
		}

		public int Longest
		{
			get
			{
				// Returns 0 for an empty set.
				int max = 0;
				foreach (string caption in this.Values)
				{
					max = Math.Max(max, caption.Length);
				}
				return max;
			}
		}
	}
}
