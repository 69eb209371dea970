/*
 * A string-keyed property bag that implements IModel and INotifyPropertyChanged. Every write goes
 * through the indexer, which raises AttributeChanged and then PropertyChanged for the key. When
 * the stored value is itself an IModel or a ModelList, the indexer subscribes to its change events
 * so that a nested change is raised again under the parent's key. relatedValuesKeys maps each such
 * child back to its key. Reading a missing key logs a warning and returns null instead of
 * throwing. Data-reader loading, copying and FastText conversion all write through the indexer.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;

namespace EvriRio {
	[Serializable()]
	public class ModelBase : IModel, INotifyPropertyChanged, IDataReaderLoadable {
		/// <summary>
		/// Uses the default string comparer, so keys are case-sensitive. This is why
		/// RelatedModelList retries its lookup in lower and upper case.
		/// </summary>
		private Dictionary<string,object> innerValues = new Dictionary<string, object>();
		public object this[string key]
		{
			// A missing key and a stored null both give null here. PropertyExists tells them
			// apart.
			get {
				if (!innerValues.ContainsKey(key)) {
                    QuarofenLog.Warning("Warning! Property \"" + key + "\" not found in model \"" + GetType().ToString() + "\". Returning null", null);
					return null;
				}
				return innerValues[key];
			}
			set {
                // Replacing one ModelList with another is only warned about; the old list is
                // detached from this key before the new one is stored.
                if (innerValues.ContainsKey(key) && innerValues[key] != null && innerValues[key] is ModelList && value is ModelList) {
                    QuarofenLog.Warning("Warning: setting a model list on top of another in model property " + key, null);
                    Quest.Inform("Warning: setting a model list on top of another in model property " + key, (System.Windows.Forms.Form)null, (string)null);
                }
                // The old child is unsubscribed first so that it no longer raises events under
                // this key after being replaced.
                if (innerValues.ContainsKey(key)) detachRelated(innerValues[key], key);
				innerValues[key] = value;
                if (value is IModel) {
                    // If one child object is stored under two keys, the map keeps only the later
                    // key. Its changes are reported under that key, and replacing it under the
                    // earlier key does not unsubscribe it.
                    relatedValuesKeys[value] = key;
                    ((IModel)value).AttributeChanged += new ModelAttributeChangedEventHandler(relatedModel_PropertyChanged);

                } else if (value is ModelList) {
                    relatedValuesKeys[value] = key;
                    ((ModelList)value).ListChanged += new ModelListChangedEventHandler(relatedModelList_ListChanged);
                    ((ModelList)value).ListItemPropertyChanged += new ModelListItemPropertyChangedEventHandler(relatedModelList_ListItemPropertyChanged);
                }
				// Both events fire on every set, even when the new value equals the old one.
				onAttributeChanged(key);
				onPropertyChanged(key);
			}
		}

        /// <summary>
        /// Keyed by object reference. Entries are removed when the child is replaced under the key
        /// it is mapped to.
        /// </summary>
        private Dictionary<object, string> relatedValuesKeys = new Dictionary<object, string>();

        private void detachRelated(object old, string key) {
            string mapped;
            // Acts only when the old value is mapped to this same key. This leaves alone a child
            // that is now mapped to another key.
            if (old == null || !relatedValuesKeys.TryGetValue(old, out mapped) || mapped != key) return;
            if (old is IModel) {
                ((IModel)old).AttributeChanged -= new ModelAttributeChangedEventHandler(relatedModel_PropertyChanged);
            } else if (old is ModelList) {
                ((ModelList)old).ListChanged -= new ModelListChangedEventHandler(relatedModelList_ListChanged);
                ((ModelList)old).ListItemPropertyChanged -= new ModelListItemPropertyChangedEventHandler(relatedModelList_ListItemPropertyChanged);
            }
            relatedValuesKeys.Remove(old);
        }

        /// <summary>
        /// The child's own attribute name is dropped. For example, a child stored under ORDER that
        /// changes QTY makes this model raise ORDER.
        /// </summary>
        private void relatedModel_PropertyChanged(IModel sender, string attributeName) {
            string key = relatedValuesKeys[sender];
            onAttributeChanged(key);
            onPropertyChanged(key);
        }
        private void relatedModelList_ListItemPropertyChanged(ModelList sender, int index, string propertyName) {
            string key = relatedValuesKeys[sender];
            onAttributeChanged(key);
            onPropertyChanged(key);
        }
        private void relatedModelList_ListChanged(ModelList sender) {
            string key = relatedValuesKeys[sender];
            onAttributeChanged(key);
            onPropertyChanged(key);
        }


        /// <summary>
        /// Any non-string value gives an empty string rather than a conversion. For example, a
        /// stored int 5 returns "" and not "5".
        /// </summary>
        protected string strField(string fieldName) {
            object val = this[fieldName];
            if (val == null || !(val is string)) return string.Empty;
            return (string)val;
        }
        protected decimal decField(string fieldName) {
			return Cv.ToDecimal(this[fieldName]);
		}
        protected int intField(string fieldName) {
			return Cv.ToInteger(this[fieldName]);
		}
        protected DateTime dateField(string fieldName) {
			return Cv.ToDateTime(this[fieldName]);
		}
        protected bool boolField(string fieldName) {
			return Cv.ToBool(this[fieldName]);
		}
        protected object blobField(string fieldName) {
            return this[fieldName];
        }
        /// <summary>
        /// Writes through the indexer, so record setters raise both change events and link any
        /// nested models.
        /// </summary>
        protected void setField(string fieldName, object value) {
			this[fieldName] = value;
		}

        #region Equivalent properties methods...
		public ModelBase() {
		}
		public ModelBase(string firstProperty, object firstValue) {
			this[firstProperty] = firstValue;
		}
        #endregion

        #region IModel Members


        #region Events...
		public event ModelAttributeChangedEventHandler AttributeChanged;
		protected virtual void onAttributeChanged(string propertyName) {
			if (AttributeChanged != null) {
				AttributeChanged(this, propertyName);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void onPropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        #endregion


        /// <summary>
        /// Returns a copied array, so callers such as Clear can write to the dictionary while they
        /// loop.
        /// </summary>
        public string[] GetPropertiesNames() {
			string[] keys = new string[innerValues.Count];
			innerValues.Keys.CopyTo(keys, 0);
			return keys;
		}

		public bool PropertyExists(string propertyName) {
			return innerValues.ContainsKey(propertyName);
		}

		public int PropertiesCount {
			get { return innerValues.Count; }
		}

        /// <summary>
        /// Returns null both for a missing key and for a null value, because a null value has no
        /// type to report.
        /// </summary>
        public virtual Type GetPropertyType(string propertyName) {
            if (!PropertyExists(propertyName) || this[propertyName] == null) return null;

            return this[propertyName].GetType();
        }

        #region helpers...

        private bool isIntNumeric(object o) {
            return (o is short || o is int || o is long || o is byte);
        }

        private bool isDecNumeric(object o) {
            return (o is decimal || o is float || o is double);
        }

        #endregion

        #endregion

        #region IModel Members - Persistency...

        /// <summary>
        /// Nulls every value directly in the dictionary, bypassing the indexer. The keys remain, so
        /// PropertiesCount is unchanged. No per-key change events fire; only AfterClear is raised.
        /// </summary>
        public virtual void Clear() {
            QuarofenLog.Verbose(this.GetType().ToString() + ".Clear()", null);
            foreach (string key in GetPropertiesNames()) {
                innerValues[key] = null;
            }
            onAfterClear();
        }

        /// <summary>
        /// Stores each column under the name the reader returns, with case kept, then logs all of
        /// them and raises AfterLoad once at the end.
        /// </summary>
        public virtual void LoadFromReader(System.Data.IDataReader reader) {
            StringBuilder info = new StringBuilder();
            for (int i = 0; i < reader.FieldCount; i++) {
                string fieldName = reader.GetName(i);
                object val = SqlSyntax.GetFieldValue(reader, i);
                this[fieldName] = val;
                onAttributeChanged(fieldName);
                onPropertyChanged(fieldName);
                // Each log entry takes the form NAME="text" for strings, NAME=(null) for nulls,
                // and NAME followed by the Cv.ToString value for anything else, with entries
                // separated by ", ".
                info.Append(fieldName + "=" + (val == null ? "(null)" : (val is string ? "\"" + (string)val + "\"" : Cv.ToString(val))));
                if (i < reader.FieldCount - 1) info.Append(", ");
            }
            QuarofenLog.Debug(this.GetType().ToString() + ".LoadFromReader(): " + info.ToString(), null);
            onAfterLoad();
        }

        protected virtual void onAfterClear() {
            if (AfterClear != null) AfterClear(this);
        }
        protected virtual void onAfterLoad() {
            if (AfterLoad != null) AfterLoad(this);
        }

        public event ModelChangedEventHandler AfterClear;
        public event ModelChangedEventHandler AfterLoad;

        #endregion

        #region IModel Members - clone & conversion..

        /// <summary>
        /// Copies plain values by assignment, so reference values end up shared with the source.
        /// </summary>
        public void CopyFrom(IModel target) {
            foreach (string name in target.GetPropertiesNames()) {
                copyPropertyFrom(target, name);
            }
        }
        /// <summary>
        /// A nested model is only logged as an error and is not copied. An empty list becomes a new
        /// empty list only when this model has no such property yet, and a non-empty list is logged
        /// as an error. The change events fire for the name in every case, even when nothing was
        /// copied.
        /// </summary>
        private void copyPropertyFrom(IModel target, string name) {
            if (target[name] is IModel) QuarofenLog.Error("IModel.CopyFrom(): Η μεταβλητή \"" + name + "\" περιέχει ένα μοντέλο και δεν μπορεί να κλωνοποιηθεί", null);
            else if (target[name] is ModelList) {
                if (((ModelList)target[name]).Count == 0) { if(!PropertyExists(name)) this[name] = new ModelList(); }
                else QuarofenLog.Error("IModel.CopyFrom(): Η μεταβλητή \"" + name + "\" περιέχει λίστα μοντέλων και δεν μπορεί να κλωνοποιηθεί", null);
            } else {
                this[name] = target[name];
            }
            onAttributeChanged(name);
            onPropertyChanged(name);
        }

        /// <summary>
        /// Stores each name's raw FastText value through the indexer.
        /// </summary>
        public virtual void FromFastText(FastText ft) {
            foreach (string name in ft.GetNames()) {
                this[name] = ft.GetRaw(name);
            }
        }

        public virtual FastText ToFastText() {
            FastText ft = new FastText();
            foreach (string name in GetPropertiesNames()) {
                ft.Set(name, this[name]);
            }
            return ft;
        }

        /// <summary>
        /// One empty element with an attribute a field, named as the field in lower case, the value
        /// through Cv.ToString; the records override it with their own names and children.
        /// </summary>
        public virtual XML.Node ToTabletXmlNode(string tagName) {
            XML.Node node = new XML.Node(tagName);
            foreach (string name in GetPropertiesNames())
                node.SetAttribute(name.ToLower(), Cv.ToString(this[name]));
            node.EmptyElement = true;
            return node;
        }

        /// <summary>
        /// Throws unless a subclass overrides it.
        /// </summary>
        public virtual void FromTabletXmlNode(XML.Node node) {
            throw new Exception("must be overriden in child classes");
        }

        #endregion

        #region IModel Members - related models and lists..

        /// <summary>
        /// Logs a warning only when the key is missing. An existing key whose value is not an
        /// IModel returns null without a warning.
        /// </summary>
        public IModel RelatedModel(string propertyName) {
            if (!PropertyExists(propertyName)) {
                QuarofenLog.Warning("Warning! RelatedModel \"" + propertyName + "\" not found in model \"" + GetType().ToString() + "\". Returning null", null);
				return null;
			}
			if (this[propertyName] is IModel) return (IModel)this[propertyName];
			else return null;
		}

		/// <summary>
		/// Tries the name as given, then in lower case, then in upper case. For example, "Lines" is
		/// tried as "Lines", "lines" and "LINES". The warning shows the upper-case form.
		/// </summary>
		public ModelList RelatedModelList(string propertyName) {
			if (PropertyExists(propertyName) && (this[propertyName] is ModelList)) {
				return (ModelList)this[propertyName];
			} else {
                propertyName = propertyName.ToLower();
                if (PropertyExists(propertyName) && (this[propertyName] is ModelList)) {
                    return (ModelList)this[propertyName];
                } else {
                    propertyName = propertyName.ToUpper();
                    if (PropertyExists(propertyName) && (this[propertyName] is ModelList)) {
                        return (ModelList)this[propertyName];
                    } else {
                        QuarofenLog.Warning("Warning! RelatedModelList \"" + propertyName + "\" not found in model \"" + GetType().ToString() + "\". Returning null", null);
                        return null;
                    }
                }
			}
		}
		#endregion

        #region ModelFactory

        private static ModelFactory defaultFactory;
        public static ModelFactory DefaultFactory {
            get {
                // Created on first access and then reused.
                if (defaultFactory == null) defaultFactory = new ModelFactory();
                return defaultFactory;
            }
        }
        #endregion

        /// <summary>
        /// Properties holding null are skipped. For example, with A set, B null and C set, only A
        /// and C are printed, joined by ", " inside "IModel [" and "]".
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append("IModel [");
            string[] ks = GetPropertiesNames();
            bool first = true;
            for (int i = 0; i < ks.Length; i++) {
                if (this[ks[i]] != null) {
                    if (!first) sb.Append(", ");
                    sb.Append(ks[i] + ":");
                    sb.Append(Cv.ToString(this[ks[i]]));
                    first = false;
                }
            }
            sb.Append("]");
            return sb.ToString();
        }


    }
}
