using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Text;

namespace EvriRio
{

  /// <summary>
  /// A single row of its parent Table. The values are keyed by field name, and related records are
  /// cached lazily until a field they depend on changes.
  /// </summary>
  public class Record : ModelBase
  {
    #region Fields ------------------------------
    // Parent Table - the factory
    protected Table table;
    public Table Table { get { return table; } }

    // Cache of lazily loaded related models
    protected Dictionary<string, Record> relatedModelsCache = new Dictionary<string, Record>();

    /// <summary>
    /// Constructor.
    /// </summary>
    public Record(Table table)
    {
      this.table = table;
    }

    //--------
    // Core work functions
    //--------
    public override void Clear()
    {
      QuarofenLog.Verbose(this.GetType().ToString() + ".Clear()");
      foreach (Field field in table.Fields)
      {
        // Every declared field is reset to its type's empty value, so after Clear the record holds
        // exactly the table's fields.
        this[field.Name] = field.GetCSharpEmptyValue();
      }
      onAfterClear();
    }

    /// <summary>
    /// LoadValues()
    /// </summary>
    /// <param name="existingValues"></param>
    public void LoadValues(IModel existingValues)
    {
      QuarofenLog.Verbose(this.GetType().ToString() + ".LoadValues(existingValues)");
      foreach (Field field in table.Fields)
      {
        object value = existingValues[field.Name];

        // Post-process special cases.
        //
        if (field.Type == FieldType.Date && value is string datestr)
        {
          // A string in "yyyy-MM-dd" form is parsed by hand. An all-zero date such as
          // "0000-00-00", or an impossible one such as "2021-02-30", becomes DateTime.MinValue
          // instead of throwing.
          if (datestr.Length == 10 && datestr[4] == '-' && datestr[7] == '-')
          {
            var year = Cv.ToInteger(QuarofenStr.SubStr(datestr, 0, 4));
            var month = Cv.ToInteger(QuarofenStr.SubStr(datestr, 5, 2));
            var day = Cv.ToInteger(QuarofenStr.SubStr(datestr, 8, 2));
            if (year == 0 && month == 0 && day == 0)
            { value = DateTime.MinValue; }
            else
            {
              try { value = new DateTime(year, month, day); }
              catch { value = DateTime.MinValue; }
            }
          }
          else if (datestr.Length == 8 &&
            (datestr[2] == '/' || datestr[2] == '-') &&
            (datestr[5] == '/' || datestr[5] == '-'))
          {
            value = Cv.ToDateTime(datestr);
          }
        }

        // Ready to assign value
        //
        this[field.Name] = value;
      }

      // The hook runs only after all fields are assigned, so overrides such as Company's unpacking
      // see the complete row.
      onAfterLoad();
    }


    /// <summary>
    /// GetPrimaryKey() - Read primary key into a new Primary Key object.
    /// </summary>
    /// <returns></returns>
    public PrimaryKey GetPrimaryKey()
    {
      QuarofenLog.Verbose(this.GetType().ToString() + ".GetPrimaryKey()");

      PrimaryKey pkey = new PrimaryKey();

      // Copy all primary key field names and values into the new PrimaryKey object.
      foreach (string id_fname in table.IdFieldNames)
      {
        // Field order follows the primary index, which is the same order the table uses for
        // LoadIdentities and for WHERE clauses.
        pkey[id_fname] = this[id_fname];
      }

      QuarofenLog.Debug(this.GetType().ToString() + ".GetPrimaryKey() -> " +
        pkey.ToUserExpression());

      return pkey;
    }


    /// <summary>
    /// LoadRec() - 
    /// </summary>
    /// <param name="pkey"></param>
    public bool LoadRec(PrimaryKey pkey)
    {
      QuarofenLog.Verbose(this.GetType().ToString() + ".LoadRec(" + pkey.ToUserExpression() + ")");

      // A key whose field count differs from the primary index is rejected before any query is
      // built.
      if (pkey.Count != table.IdFieldNames.Count)
      {
        throw new Exception(table.Name + ".LoadRec(): Δόθηκαν " +
          pkey.Count + " πεδία για ID, ενώ αναμένονταν " +
          table.IdFieldNames.Count);
      }

      string sql = "SELECT * FROM `" + table.Name + "` WHERE " +
        pkey.ToSqlExpression(table.Database.Driver);

      List<Record> results = new List<Record>();
      // Loads through the table factory, so the result may be a subclass instance. Its values are
      // then copied into this object, which keeps its event subscribers and related-model cache.
      table.LoadMany(
        pkey.ToSqlExpression(table.Database.Driver),
        null, // order_by
        null, // fieldsList
        results);

      if (results.Count == 0)
      {
        return false; // rec_not_found
      }

      // Export (copy) field values to the current model
      CopyFrom(results[0]);

      onAfterLoad();

      return true;
    }
    #endregion

    #region Persistence Methods -----------------
    //--------
    // Vital functions.
    //--------
    public void Insert()
    {
      QuarofenLog.Verbose(this.GetType().ToString() + ".Insert()");

      onBeforeInsert();
      table.InsertRec(this);
      onAfterInsert();
    }

    public void Update(params string[] fieldNames)
    {
      QuarofenLog.Verbose(this.GetType().ToString() + ".Update()");

      // A null or empty list means every field in the table, in declaration order.
      if (fieldNames == null || fieldNames.Length == 0)
      {
        // No field names specified (length zero or NULL).

        // In this case, inform all table fields to UPDATE with their own
        //  values (as names list items).
        // The identity fields, which  cannot have their value
        //  modified, will be skipped at SQL-Generation-time.
        fieldNames = new string[table.Fields.Count];
        for (int i = 0; i < table.Fields.Count; i++)
        {
          fieldNames[i] = table.Fields[i].Name;
        }
      }

      // Update.
      update(fieldNames);
    }


    // Subroutine used for normal updates:
    // Read from the model class anything that has changed and
    // accordingly update the database.
    //
    protected void update(string[] fieldNames)
    {
      onBeforeUpdate();
      // Subclass hooks run around the SQL, so values written to fields in onBeforeUpdate reach the
      // database.
      table.UpdateRec(this, fieldNames);
      onAfterUpdate();
    }


    /// <summary>
    /// Delete()
    /// </summary>
    public void Delete()
    {
      QuarofenLog.Verbose(this.GetType().ToString() + ".Delete()");

      onBeforeDelete();
      // Rows are deleted by this record's current primary key values. If a key field was edited
      // after loading, a different row is targeted.
      table.DeleteRec(this);
      onAfterDelete();
    }
    #endregion

    #region Event Subscriptions -----------------
    /// <summary>
    /// Event subscriptors
    /// ------------------
    /// These will always be called,
    /// even if the user subscribes some other events too.
    /// </summary>
    public event RecordEventHandler BeforeInsert;
    public event RecordEventHandler AfterInsert;
    public event RecordEventHandler BeforeUpdate;
    public event RecordEventHandler AfterUpdate;
    public event RecordEventHandler BeforeDelete;
    public event RecordEventHandler AfterDelete;

    /// <summary>
    /// onBeforeInsert() etc.
    /// ---------------------
    /// Called when the corresponding event is raised.
    /// </summary>
    protected virtual void onBeforeInsert()
    {
      // Each hook raises its event only when there are subscribers. Overrides must call base, or
      // subscribers are never notified.
      if (BeforeInsert != null)
      { BeforeInsert(this); }
    }
    protected virtual void onAfterInsert()
    {
      if (AfterInsert != null)
      { AfterInsert(this); }
    }
    protected virtual void onBeforeUpdate()
    {
      if (BeforeUpdate != null)
      { BeforeUpdate(this); }
    }
    protected virtual void onAfterUpdate()
    {
      if (AfterUpdate != null)
      { AfterUpdate(this); }
    }
    protected virtual void onBeforeDelete()
    {
      if (BeforeDelete != null)
      { BeforeDelete(this); }
    }
    protected virtual void onAfterDelete()
    {
      if (AfterDelete != null)
      { AfterDelete(this); }
    }
    #endregion

    #region Addenda -----------------------------
    /// <summary>
    /// GetCaption()
    /// ------------
    /// Return the "pretty looking description" of a given
    ///  [Lookup] record, acquired by combining the
    ///  fields defined in the CaptionFieldNames array.
    /// </summary>
    public virtual string GetCaption()
    {
      if (table == null)
      { return string.Empty; }

      if (table.CaptionFieldNames == null)
      { return string.Empty; }

      if (table.CaptionFieldNames.Length == 0)
      { return string.Empty; }

      StringBuilder captionBuilder = new StringBuilder(100);

      // Caption fields are joined with single spaces. For example, "ACME" and "Ltd" give "ACME
      // Ltd".
      foreach (string captionFieldName in table.CaptionFieldNames)
      {
        if (captionBuilder.Length > 0)
        { captionBuilder.Append(' '); }

        captionBuilder.Append(this[captionFieldName]);
      }

      return captionBuilder.ToString();
    }


    /// <summary>
    /// .ToString()
    /// -----------
    /// Override Object's default behavior.
    /// </summary>
    public override string ToString()
    {
      string s = this.Table.Name + " record, ";
      foreach (string idfield_name in this.table.IdFieldNames)
      {
        s += idfield_name + ":" + Cv.ToString(this[idfield_name]) + ", ";
      }
      // Strips the trailing separator. With no key fields, the result still ends in "record, ",
      // which does not match ", " after a word.
      if (s.EndsWith(", "))
      { s = s.Substring(0, s.Length - 2); }
      return s;
    }

    /// <summary>
    /// Relations functionality
    /// -----------------------
    /// getRelatedModel()
    ///
    /// Lazy-Load a model that is related to this one.
    ///
    /// Invoke this method from within a property definition of
    /// a derived Record class, which must belong to the same Table
    /// in which the related relation is defined.
    ///
    /// This method will work on-demand (lazily) and take advantage
    /// of object caching if it is enabled.
    /// </summary>
    protected Record getRelatedModel(string name)
    {
      // A cached null is treated as missing, so a relation whose target was not found is queried
      // again on each access.
      if (!relatedModelsCache.ContainsKey(name) ||
        relatedModelsCache[name] == null)
      {
        relatedModelsCache[name] = loadRelatedModel(name);
      }

      return relatedModelsCache[name];
    }

    /// <summary>
    /// loadRelatedModel()
    /// 
    /// Given a relation name, try to load the record that may
    /// exist in the other table.
    /// 
    /// Returns the record if it was found, or NULL if the relation
    /// failed.
    /// </summary>
    protected Record loadRelatedModel(string name)
    {
      QuarofenLog.Info(this.GetType().ToString() + ": Lazily loading related model '" + name + "'");

      Relation rdef = table.Relations[name];
      if (rdef == null)
      { throw new Exception("getRelatedModel(): relation '" + name + "' not found"); }

      List<string> sqlConditions = rdef.GetSqlConditions(this);

      Table rmod_table = this.Table.Database.GetTable(rdef.RemoteTableName);
      if (rmod_table == null)
      { throw new Exception("getRelatedModel(): remote table '" + rdef.RemoteTableName + "' not found"); }

      List<Record> rmod_list = new List<Record>();
      // Limit 0 adds no LIMIT clause. All matches are loaded, and only the first is returned.
      rmod_table.LoadMany(
        SqlSyntax.And(sqlConditions),
        null, // order_by
        null, // fieldsList
        rmod_list,
        0); // limit

      if (rmod_list.Count == 0)
      {
        return null; // model_not_found
      }
      else
      {
        return rmod_list[0];
      }
    }

    /// <summary>
    /// clearRelatedModels()
    /// 
    /// Clear the in-memory cache of models that have been related to this one.
    /// </summary>
    protected void clearRelatedModels(string propertyName = null)
    {
      // --- Clear the whole cache collection (MASSIVE DUMP) ---
      if (propertyName == null)
      {
        relatedModelsCache.Clear();
        return;
      }

      // --- Clear a specific cache entry ---

      List<string> keysToClear = new List<string>();

      // The key list is built first because removing entries while enumerating the dictionary's
      // Keys would throw.
      foreach (string keyword in relatedModelsCache.Keys)
      {
        Relation relDef = table.Relations[keyword];
        if (relDef != null && relDef.LocalFieldExists(propertyName))
        {
          keysToClear.Add(relDef.Keyword);
        }
      }

      foreach (string keyToClear in keysToClear)
      {
        QuarofenLog.Debug(this.GetType().ToString() + ": clearing related model '" + keyToClear + "'");

        relatedModelsCache.Remove(keyToClear);
      }
    }

    protected override void onAfterClear()
    {
      clearRelatedModels(); // clear whole cache collection
      base.onAfterClear();
    }

    /// <summary>
    /// Changing any field clears the cached related models whose relation uses that field as a
    /// local field, so they are reloaded on next access.
    /// </summary>
    protected override void onPropertyChanged(string propertyName)
    {
      clearRelatedModels(propertyName);
      base.onPropertyChanged(propertyName);
    }
    #endregion

    /// <summary>
    /// ToFastText()
    /// 
    /// Convert this record (model) into a FastText key-value-list.
    /// 
    /// The FastText class is compatible with XML in many ways,
    /// but not an XML class: XML requires all fields (leaves) in a
    /// tree to be text, but FastText allows for any type in a
    /// key-value list.
    /// 
    /// E.g. Model field values are .NET strings :        "ABC"
    ///      Model field values are .NET DateTimes :       DateTime(1/1/2018 9:30)
    ///      Model field values are .NET Bools :           Bool(false)
    ///      XML Node attribute values are .NET strings :  "ABC"
    /// </summary>
    /// <returns></returns>
    public override FastText ToFastText()
    {
      return table.ToFastText(this);
    }
  }
}
