using EvriRio.DataBinding;

namespace EvriRio.DAL
{
    /// <summary>
    /// Descripes a database index
    /// </summary>
    public class IndexStructure : BindableBase
    {
        private string name;
        private bool primary;
        private BindableList<string> fieldNames = new BindableList<string>();

		/// <summary>
		/// The parameterless form, used by the factory, starts with an empty name rather than null.
		/// </summary>
		public IndexStructure()
			: this(string.Empty) { }
		public IndexStructure(string name)
		{
			this.name = name;
			// Any change to FieldNames re-raises FieldNamesString, so bound views of the joined
			// text stay current.
			fieldNames.CollectionChanged += fieldNames_CollectionChanged;
		}

        /// <summary>
        /// Index name
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // A notification is raised only on a real change. Primary, by contrast, notifies
                // on every assignment.
                if (name != value)
                {
                    name = value;
                    onPropertyChanged("Name");
                }
            }
        }

		/// <summary>
		/// The collection of field names that participate in this index
		/// </summary>
		public BindableList<string> FieldNames
        {
            get { return fieldNames; }
        }

		/// <summary>
		/// The field names as a single string
		/// </summary>
		public string FieldNamesString
		{
			// For example, the names Id and Code join as "Id, Code".
			get { return string.Join(", ", fieldNames); }
			set 
			{
				fieldNames.Clear();
				if(value != null)
				{
                    // Splits on commas and spaces and drops empty pieces, so "Id, Code" and
                    // "Id,Code" both give two names. A null value leaves the list empty.
                    string[] chunks = value.Split(new char[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
					fieldNames.AddRange(chunks);
				}
				onPropertyChanged("FieldNamesString");
			}
		}

		void fieldNames_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			onPropertyChanged("FieldNamesString");
		}

        /// <summary>
        /// Whether this is the master index (clustered index) for the table
        /// </summary>
        public bool Primary
        {
            get { return primary; }
            set 
            {
                primary = value;
                onPropertyChanged("Primary");
            }
        }

        /// <summary>
        /// A factory for creating index structures
        /// </summary>
        public static IndexStructureFactory Factory
        {
            get { return factory; }
        }
        /// <summary>
        /// One factory instance is shared by all callers.
        /// </summary>
        private static IndexStructureFactory factory = new IndexStructureFactory();

        /// <summary>
        /// Compares our structure against that of an existing index structure. If
        /// the existing structure matches then this returns true.
        /// </summary>
        public bool Matches(IndexStructure existingIndex)
        {
            // Check name
            if (Name.ToLower() != existingIndex.Name.ToLower())
            {
                // Names compare ignoring case, and both names must be non-null.
                QuarofenLog.Debug("TableStructure.Matches(): local index name '" + Name + "', existing name '" + existingIndex.Name + "'");
                return false;
            }

            // Check field count
            if (FieldNames.Count != existingIndex.FieldNames.Count)
            {
                QuarofenLog.Debug("TableStructure.Matches(): local index '" + Name + "' has '" + FieldNames.Count + "' fields, existing has " + existingIndex.FieldNames.Count);
                return false;
            }

            // Check primary
            if (Primary != existingIndex.Primary)
            {
                QuarofenLog.Debug("TableStructure.Matches(): local index '" + Name + "' has primary '" + Primary + "', existing has " + existingIndex.Primary);
                return false;
            }

            // Check field string
            if (FieldNamesString.ToLower() != existingIndex.FieldNamesString.ToLower())
            {
                // Comparing the joined strings makes field order significant. The same names in a
                // different order do not match.
                QuarofenLog.Debug("TableStructure.Matches(): local index '" + Name + "' has fields string '" + FieldNamesString + "', existing has '" + existingIndex.FieldNamesString + "'");
                return false;
            }

            // Everything seems alright!
            return true;
        }

        public override string ToString()
        {
            // Example output: "PK_Items (Id, Code)".
            if (Name == null)
                return base.ToString();

            return Name + " (" + string.Join(", ", fieldNames) + ")";
        }
    }
}
