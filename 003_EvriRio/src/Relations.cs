/*
 * Describes how a record in one table points to records in another table, and turns that link into
 * SQL conditions. A Relation carries the remote table name, a keyword used to find it in a
 * RelationCollection, an optional fixed filter, and RelationLink pairs of local and remote field
 * names. GetSqlConditions returns the fixed filter plus one equality per link. Each equality is
 * built by RelationLink from the local record's current value, and joining them is left to the
 * caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvriRio;
using EvriRio.DAL;

namespace EvriRio
{
	public class Relation
	{
		public string Keyword;
		public string Caption;
		public string RemoteTableName;
		public string RemoteFilter;
        RelationLinkCollection links = new RelationLinkCollection();

		/// <summary>
		/// This constructor adds no links, so GetSqlConditions yields at most the fixed filter
		/// unless links are added through Links.
		/// </summary>
		public Relation(string remoteTableName, string keyword, string caption, string remoteFilter)
		{
			RemoteTableName = remoteTableName;
			Keyword = keyword;
			Caption = caption;
			RemoteFilter = remoteFilter;		
		}

		public Relation(string remoteTableName, string keyword, string caption, string remoteFilter, string commonFieldName)
		{
			RemoteTableName = remoteTableName;
			Keyword = keyword;
			Caption = caption;
			RemoteFilter = remoteFilter;		
			links.Add(new RelationLink(commonFieldName, commonFieldName));
		}

		public Relation(string remoteTableName, string keyword, string caption, string remoteFilter, string localFieldName, string remoteFieldName)
		{
			RemoteTableName = remoteTableName;
			Keyword = keyword;
			Caption = caption;
			RemoteFilter = remoteFilter;		
			links.Add(new RelationLink(localFieldName, remoteFieldName));
		}

		public RelationLinkCollection Links
		{
			get
			{
				return this.links;
			}
		}

        public bool LocalFieldExists(string fieldName)
        {
            foreach (RelationLink link in links)
                if (link.LocalFieldName == fieldName)
                    return true;

            return false;
        }



        public List<string> GetSqlConditions(Record localRecord)
		{
			List<string> conds = new List<string>();

			// RemoteFilter must not be null here; an empty filter is skipped and only the link
			// conditions remain.
			if (RemoteFilter.Length > 0)
				conds.Add(RemoteFilter);


			foreach (RelationLink link in links)
				conds.Add(link.GetSqlCondition(localRecord));

			
			return conds;
		}
	}

	public class RelationLink
	{
		public string LocalFieldName;
		public string RemoteFieldName;

		public RelationLink(string localFieldName, string remoteFieldName)
		{
			LocalFieldName = localFieldName;
			RemoteFieldName = remoteFieldName;
		}



		public string GetSqlCondition(Record localRecord)
		{
            string str = string.Empty;

            // The local field must exist in the record's table; otherwise the exception names both
            // the field and the table.
            Field fld = localRecord.Table.Fields[LocalFieldName];
            if (fld == null)
                throw new Exception("Field \"" + LocalFieldName + "\" not found in table \"" + localRecord.Table.Name + "\"");

            // Date and string literals are formatted by the local table's database driver, so the
            // condition follows that driver's syntax.
            DatabaseDriver driver = localRecord.Table.Database.Driver;

            if (fld.Type == FieldType.Date)
            {
                DateTime date = Cv.ToDateTime(localRecord[LocalFieldName]);
                str = driver.FormatDate(date);
            }
            else
            if (fld.Type == FieldType.Numeric)
                str = Cv.ToString(Cv.ToDecimal(localRecord[LocalFieldName]));
            else
            {
                str = Cv.ToString(localRecord[LocalFieldName]);

                // A one-character TAXCODE or TAXCOD2 value compared with PA_CODE gets a leading
                // zero: "5" becomes "05".
                if (LocalFieldName == "TAXCODE" || LocalFieldName == "TAXCOD2")
                    if (RemoteFieldName == "PA_CODE" && str.Length == 1)
                        str = "0" + str;

                str = driver.FormatString(str);
            }

            // The remote field name goes into backquotes exactly as stored, followed by " = " and
            // the formatted literal.
            return "`" + RemoteFieldName + "` = " + str;
		}


	}

	public class RelationLinkCollection : CollectionBase
	{
		/// <summary>
		/// Shorthand for a link whose field has the same name on both sides.
		/// </summary>
		public void Add(string commonFieldName)
		{
			this.Add(new RelationLink(commonFieldName, commonFieldName));
		}

		public void Add(string localFieldName, string remoteFieldName)
		{
			this.Add(new RelationLink(localFieldName, remoteFieldName));
		}

		public void Add(RelationLink item)
		{
            List.Add(item);
		}

		public RelationLink this[int index]
		{
			get
			{
				return (RelationLink)List[index];
			}
		}
	}


	public class RelationCollection : CollectionBase
	{
		public void Add(Relation item)
		{
            List.Add(item);
		}

		public Relation this[int index]
		{
			get
			{
				return (Relation)List[index];
			}
		}

		/// <summary>
		/// Linear search that returns the first relation with this keyword, or null when none has
		/// it.
		/// </summary>
		public Relation this[string keyword]
		{
			get
			{
				foreach (Relation r in this)
					if (r.Keyword == keyword)
						return r;

				return null;
			}
		}
    }
}
