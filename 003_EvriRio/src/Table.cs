using EvriRio.DAL;
using EvriRio.XML;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace EvriRio
{
  /// <summary>
  /// Describes one database table: its fields, indexes and relations. It builds SQL text for it and
  /// acts as the factory that turns result rows into Record objects.
  /// </summary>
  public class Table : ModelFactory, IObjectFactory, IDataReaderLoadableFactory
  {
    protected DatabaseWithTables database; // parent
    protected string name = string.Empty; // < from subclass
    protected string caption = string.Empty; // < from subclass
    protected string[] captionFieldNames = new string[] { };

    public DatabaseWithTables Database { get { return database; } }
    public string Name { get { return name; } }
    public string Caption { get { return caption; } }


    /// <summary>
    /// Table Components
    /// </summary>
    protected FieldsCollection fields = new FieldsCollection();
    protected IndexesCollection indexes = new IndexesCollection();
    protected RelationCollection relations = new RelationCollection();
    protected SubTableRelationsCollection subTableRelations = new SubTableRelationsCollection();
    public FieldsCollection Fields { get { return fields; } }
    public IndexesCollection Indexes { get { return indexes; } }
    public RelationCollection Relations { get { return relations; } }
    public SubTableRelationsCollection SubTableRelations { get { return subTableRelations; } }

    public string[] CaptionFieldNames { get { return captionFieldNames; } }

    // Lookup properties
    protected QuarofenGridColumnCollection lookupColumns = new QuarofenGridColumnCollection();
    protected string lookupOrder = string.Empty;
    protected string lookupFilter = string.Empty;
    public QuarofenGridColumnCollection LookupColumns { get { return lookupColumns; } }
    public string LookupOrder { get { return lookupOrder; } }
    public string LookupFilter { get { return lookupFilter; } }


    /// <summary>
    /// IdFieldNames.
    /// </summary>
    public List<string> IdFieldNames
    {
      // Returns the field list of the first index marked Primary, or null when there is none.
      // Callers that iterate the result or take its Count will then throw.
      get
      {
        foreach (Index index in indexes)
        {
          if (index.Primary)
          { return index.FieldNames; }
        }
        return null;
      }
    }


    /// <summary>
    /// Constructor.
    /// </summary>
    public Table(DatabaseWithTables database)
    {
      this.database = database;
    }


    #region DDL Methods -------------------------
    /// <summary>
    /// FindDuplicatePrimaryKeys() - 
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    public bool FindDuplicatePrimaryKeys(ref string message)
    {
      message = string.Empty;

      // Returns early for an empty table, so LoadIdentities is skipped entirely.
      if (this.Count() == 0)
      { return false; }

      // Issues one COUNT query per key loaded, so the cost grows with the number of rows. Each
      // duplicated key is counted again for every row that shares it, and so is listed once per
      // copy.
      foreach (PrimaryKey pkey in this.LoadIdentities())
      {
        int count = this.Count(pkey.ToSqlExpression(database.Driver));
        if (count > 1)
        {
          QuarofenLog.Debug("FindDuplicatePrimaryKeys(): " + Name + ": Βρέθηκαν " + count + " εγγραφές με πρωτεύον κλειδί " +
            pkey.ToUserExpression());
          message += pkey.ToUserExpression() + "\r\n";
        }
      }

      return message.Length > 0;
    }


    /// <summary>
    /// TableExists() - 
    /// </summary>
    /// <returns></returns>
    public bool TableExists()
    {
      return Database.Driver.TableExists(Name);
    }


    /// <summary>
    /// GetStructure() - 
    /// </summary>
    public TableStructure GetStructure()
    {
      var structure = new TableStructure(this.name);

      foreach (Field field in this.fields)
      {
        var fieldStruct = new FieldStructure(
          field.Name, field.Type, field.Len, field.Decimals);

        structure.Fields.Add(fieldStruct);
      }

      foreach (Index index in this.Indexes)
      {
        var indexStr = new IndexStructure(index.Name);
        indexStr.FieldNames.AddRange(index.FieldNames);
        indexStr.Primary = index.Primary;

        structure.Indexes.Add(indexStr);
      }

      return structure;
    }


    /// <summary>
    /// Methods BeforeStructureMigration() and AfterStructureMigration().
    /// </summary>
    /// <param name="existingVersion"></param>
    /// <param name="targetVersion"></param>
    public void BeforeStructureMigration(int existingVersion, int targetVersion)
    {
      onBeforeStructureMigration(existingVersion, targetVersion);
    }
    public void AfterStructureMigration(int existingVersion, int targetVersion)
    {
      onAfterStructureMigration(existingVersion, targetVersion);
    }

    protected virtual void onBeforeStructureMigration(int existingVersion, int targetVersion)
    {
      // NOOP
    }
    protected virtual void onAfterStructureMigration(int existingVersion, int targetVersion)
    {
      // NOOP
    }
    #endregion

    #region DML Methods -------------------------
    /// <summary>
    /// Count() - Return the number of records that satisfy the SQL WHERE condition: condition.
    /// </summary>
    /// <param name="condition">MySql (SQL) Where condition.<br/>
    /// For example: <c>field1 = 'val1' AND field2 >= 'val2'</c>
    /// </param>
    /// <returns>The count of records.</returns>
    public int Count(string condition = null)
    {
      string query = "SELECT COUNT(*) FROM `" + name + "`";
      // Conditions are raw SQL fragments, pasted after WHERE unchanged.
      if (condition != null && condition.Length > 0)
      {
        query += " WHERE " + condition;
      }

      ModelList modelList = new ModelList();
      database.Driver.ExecuteQuery(query, ModelBase.DefaultFactory, modelList);
      if (modelList.Count == 0)
      {
        throw new Exception("TableBase.Count(): Error on COUNT(*)");
      }
      // else

      IModel model = modelList[0];
      string[] colNames = model.GetPropertiesNames();
      // The first result column is read whatever its name, since the name the driver gives
      // COUNT(*) varies.
      int count = Cv.ToInteger(model[colNames[0]]);

      QuarofenLog.Info("COUNT() -> " + Cv.ToString(count));

      return count;
    }


    /// <summary>
    /// GetMaxNo() - Return the maximum value of a field.
    /// </summary>
    /// <param name="num_fieldName">Name of a numeric type field in the table.</param>
    /// <param name="condition">Optional condition.</param>
    /// <returns>The maximum value of the specified field.</returns>
    public int GetMaxNo(string num_fieldName, string condition)
    {
      string query = "SELECT MAX(`" + num_fieldName + "`) FROM `" + name + "`";
      if (condition != null && condition.Length > 0)
      {
        query += " WHERE " + condition;
      }

      ModelList modelList = new ModelList();
      database.Driver.ExecuteQuery(query, ModelBase.DefaultFactory, modelList);
      if (modelList.Count == 0)
      {
        throw new Exception("TableBase.RecExists(): Error on COUNT(*)");
      }
      // else

      IModel model = modelList[0];
      string[] colNames = model.GetPropertiesNames();
      // On an empty table or match set, MAX yields NULL. The result then depends on what
      // Cv.ToInteger returns for that value.
      int maxNo = Cv.ToInteger(model[colNames[0]]);

      QuarofenLog.Info("MAX() -> " + Cv.ToString(maxNo));

      return maxNo;
    }

    /// <summary>
    /// GetSum() - Return the sum of numeric filed as decimal
    /// </summary>
    /// <param name="num_fieldName">Name of any numeric field in the table.</param>
    /// <param name="condition">Optional condition.</param>
    /// <returns>The sum of the specified field.</returns>
    public decimal GetSum(string num_fieldName, string condition)
    {
      // A bare field name is quoted with backticks. Text with a space or a backtick, such as
      // "PRICE * QTY", is taken as an expression and left as written.
      if (num_fieldName.IndexOf(' ') == -1 && num_fieldName.IndexOf('`') == -1)
      { num_fieldName = "`" + num_fieldName + "`"; }

      string query = "SELECT SUM(" + num_fieldName + ") FROM `" + name + "`";
      if (condition != null && condition.Length > 0)
      {
        query += " WHERE " + condition;
      }

      ModelList modelList = new ModelList();
      database.Driver.ExecuteQuery(query, ModelBase.DefaultFactory, modelList);
      if (modelList.Count == 0)
      {
        throw new Exception("TableBase.RecExists(): Error on SUM(*)");
      }
      // else

      IModel model = modelList[0];
      string[] colNames = model.GetPropertiesNames();
      decimal sum = Cv.ToDecimal(model[colNames[0]]);

      QuarofenLog.Info("SUM() -> " + Cv.ToString(sum));

      return sum;
    }

    //--------
    // IModelFactory
    //--------
    public override object Create()
    {
      return new Record(this);
    }


    /// <summary>
    /// CreateAndLoad(IDataReader)
    /// 
    /// Advanced method: Create a new Record (model)
    /// and load a database result into it.
    /// </summary>
    public override object CreateAndLoad(IDataReader reader)
    {
      Record rec = (Record)this.Create();
      // The reader must already be positioned on a row; this reads only the current one.
      rec.LoadFromReader(reader);
      return rec;
    }

    //--------
    // Query
    //--------
    /// <summary>
    /// LoadRec() - 
    /// </summary>
    /// <param name="pkey"></param>
    public Record LoadRec(PrimaryKey pkey)
    {
      // --- Construct SQL query ---
      string sql = "SELECT * FROM `" + Name + "` WHERE " +
        pkey.ToSqlExpression(database.Driver);

      // --- Execute query and load db result into a local model ---
      List<Record> foundRecords = new List<Record>();
      database.Driver.ExecuteQuery(sql, this, foundRecords);

      // --- Return ---
      if (foundRecords.Count == 0)
      { return null; }
      else
      { return foundRecords[0]; }
    }


    /// <summary>
    /// RecExists() - 
    /// </summary>
    /// <param name="pkey"></param>
    public bool RecExists(PrimaryKey pkey)
    {
      return this.Count(pkey.ToSqlExpression(database.Driver)) > 0;
    }


    /// <summary>
    /// LoadMany:
    /// 
    /// 1 - Basic. Load all records form database to the list. 
    /// </summary>
    public ModelList LoadMany()
    {
      return LoadMany(null, null, string.Empty);
    }

    /// <summary>
    /// 2- Typical. Load records with SQL query filter to the list..
    /// </summary>
    /// <param name="criteria"></param>
    public ModelList LoadMany(string criteria)
    {
      return LoadMany(criteria, null, string.Empty);
    }

    /// <summary>
    /// 3 - Typical. Load records with SQL query filter with ordering rule to the list.
    /// </summary>
    /// <param name="criteria"></param>
    /// <param name="order_by"></param>
    public ModelList LoadMany(string criteria, string order_by)
    {
      return LoadMany(criteria, order_by, string.Empty);
    }

    /// <summary>
    /// 4 - Selective. Load records with SQL query filter with ordering rule and return ONLY SELECTED fields.
    /// </summary>
    /// <param name="criteria"></param>
    /// <param name="order_by"></param>
    /// <param name="fieldsList"></param>
    public ModelList LoadMany(string criteria, string order_by, string fieldsList)
    {
      string query = prepareQuery(criteria, order_by, fieldsList, 0);

      // Execute query:
      ModelList loadedRecords = new ModelList();
      database.Driver.ExecuteQuery(query, this, loadedRecords);

      // Done
      return loadedRecords;
    }


    /// <summary>
    /// LoadMany() - Ultimate version 
    /// </summary>
    /// <param name="criteria"></param>
    /// <param name="order_by"></param>
    /// <param name="fieldsList"></param>
    /// <param name="list"></param>
    /// <param name="limit"></param>
    public void LoadMany(string criteria, string order_by, string fieldsList, IList list, int limit = 0)
    {
      string query = prepareQuery(criteria, order_by, fieldsList, limit);
      database.Driver.ExecuteQuery(query, this, list);
    }

    /// <summary>
    /// Builds SELECT, FROM, WHERE, ORDER BY and LIMIT in that order. Empty or null parts are left
    /// out, and a limit of 0 or less means no LIMIT clause.
    /// </summary>
    protected string prepareQuery(string criteria, string order_by, string fieldsList, int limit)
    {
      // SELECT ----------------
      string queryStr = "SELECT ";

      // Compose list of fields
      if (fieldsList != null && fieldsList.Length > 0)
      {
        queryStr += fieldsList;
      }
      else
      {
        queryStr += "*";
      }

      // FROM ------------------
      queryStr += " FROM `" + Name + "`";

      // WHERE -----------------
      if (criteria != null && criteria.Length > 0)
      {
        queryStr += " WHERE " + criteria;
      }

      // ORDER BY --------------
      if (order_by != null && order_by.Length > 0)
      {
        queryStr += " ORDER BY " + order_by;
      }

      // LIMIT -----------------
      if (limit > 0)
      {
        queryStr += " LIMIT " + limit;
      }

      return queryStr;
    }

    ///
    /// Run transactions
    /// 

    /// <summary>
    /// InsertRec() - 
    /// </summary>
    public void InsertRec(Record rec)
    {
      // INSERT INTO ...
      var sb = new StringBuilder();
      // Unlike the other statements, the table name here is not backtick-quoted, so it must be a
      // plain identifier.
      sb.Append("INSERT INTO " + Name + " (");
      foreach (Field field in this.Fields)
      {
        sb.Append('`');
        sb.Append(field.Name);
        sb.Append("`, ");
      }
      sb.Length -= 2; // Remove last comma-whitespace.
      sb.Append(") VALUES (");

      // Write field values (literal)...
      foreach (Field field in this.Fields)
      {
        // Every declared field is written, including key fields. Values are rendered as SQL
        // literals by the field for the current driver.
        sb.Append(field.GetSQLiteValue(database.Driver,rec[field.Name]));
        sb.Append(", ");
      }
      sb.Length -= 2; // Remove last comma-whitespace.
      sb.Append(")");

      // Execute query
      database.Driver.ExecuteNonQuery(sb.ToString());
    }


    /// <summary>
    /// UpdateRec() - 
    /// </summary>
    public void UpdateRec(Record rec, string[] fieldNames)
    {
      //--- Construct SQL UPDATE query ---
      var sb = new StringBuilder();
      sb.Append("UPDATE `" + Name + "` SET ");
      // An empty fieldNames array leaves only "UPDATE `t` SE" after the trim, which is invalid
      // SQL. Record.Update always expands an empty array before calling.
      foreach (string fieldName in fieldNames)
      {
        // Lookup Field definition in table
        Field fieldDef = this.Fields[fieldName];
        if (fieldDef == null)
        {
          throw new Exception("Record.Update(): requested field \"" + fieldName +
            "\" not found in table " + Name);
        }

        // Write "field member" segment ---
        sb.Append('`');
        sb.Append(fieldDef.Name);
        sb.Append("` = ");

        // Write field value (literal)
        sb.Append(fieldDef.GetSQLiteValue(database.Driver,rec[fieldDef.Name]));
        sb.Append(", ");
      }
      sb.Length -= 2; // Remove last comma-whitespace.   

      // Write WHERE chapter ---
      sb.Append(" WHERE ");
      // The WHERE clause uses the record's current key values, so a changed key field updates the
      // row that has the new key.
      sb.Append(rec.GetPrimaryKey().ToSqlExpression(database.Driver));

      // Execute query
      database.Driver.ExecuteNonQuery(sb.ToString());
    }


    /// <summary>
    /// DeleteRec() - 
    /// </summary>
    public void DeleteRec(Record rec)
    {
      this.DeleteRec(rec.GetPrimaryKey());
    }
    public void DeleteRec(PrimaryKey pkey)
    {
      // Construct SQL DELETE query ---
      string query = "DELETE FROM `" + Name + "` WHERE " +
        pkey.ToSqlExpression(database.Driver);

      // Execute
      database.Driver.ExecuteNonQuery(query);
    }


    /// <summary>
    /// LoadIdentities() - 
    /// </summary>
    /// <param name="criteria"></param>
    /// <param name="order_by"></param>
    public List<PrimaryKey> LoadIdentities(string criteria = null, string order_by = null)
    {
      // Build SQL Query
      string query = "SELECT ";

      // Key field names are joined without backticks, so they must be plain identifiers.
      query += string.Join(", ", IdFieldNames);

      query += " FROM `" + Name + "`";

      if (criteria != null && criteria.Length > 0)
      {
        query += " WHERE " + criteria;
      }

      if (order_by != null && order_by.Length > 0)
      {
        query += " ORDER BY " + order_by;
      }

      // Execute and load to external list class

      List<PrimaryKey> pkeys = new List<PrimaryKey>();

      database.Driver.ExecuteQuery(
      query,
      PrimaryKey.Factory,
      pkeys);

      return pkeys;
    }


    /// <summary>
    /// MassUpdate() - 
    /// </summary>
    /// <param name="fieldsDeclarations"></param>
    /// <param name="filter"></param>
    public void MassUpdate(string fieldsDeclarations, string filter)
    {
      // Construct SQL UPDATE query ---
      if (fieldsDeclarations == null || fieldsDeclarations.Length == 0)
      { return; }

      string query = "UPDATE `" + Name + "` SET ";

      query += fieldsDeclarations;

      if (filter != null && filter.Length > 0)
      {
        query += " WHERE " + filter;
      }

      // Execute
      database.Driver.ExecuteNonQuery(query);
    }

    /// <summary>
    /// MassDelete() - 
    /// </summary>
    /// <param name="filter"></param>
    public void MassDelete(string filter = null)
    {
      // Construct SQL DELETE query ---
      string query = "DELETE FROM `" + Name + "`";

      if (filter != null && filter.Length > 0)
      {
        query += " WHERE " + filter;
      }

      // Execute
      database.Driver.ExecuteNonQuery(query);
    }


    /// <summary>
    /// MassCopy(target = database)
    /// 
    /// Copy all of this table's records to the same table
    /// of the specified target database.
    /// Copy operations are massive, so this issues a single SELECT.
    /// </summary>
    public void MassCopy(DatabaseWithTables targetDatabase)
    {
      // === SELECT * FROM <source_database> ===
      this.Database.Driver.ExecuteQuery(
      "SELECT * FROM `" + this.name + "`",
      new DatabaseDataRowHandler(delegate (IDataReader reader)
      {
        // For each result row, create a source record
        Record sourceRec = this.CreateAndLoad(reader) as Record;

        // Construct a target-table'd record
        Record targetRec = targetDatabase.GetTable(this.Name).Create() as Record;

        // Copy all fields from sourceRec to targetRec
        targetRec.CopyFrom(sourceRec);

        // Make an INSERT transaction upon the target database
        targetRec.Insert();
      })
      );
    }


    /// <summary>
    /// LoadPrevRec() - Lookup the given result set to find 
    ///  the record before that has the given orrder fields.
    ///  
    /// This should work for any combination of user criteria, fields and ordering.
    /// </summary>
    public Record LoadPrevRec(Record currentRec, List<string> orderFieldNames, string permanentFilter)
    {
      // Try to locate a previous record by excluding
      // the last sorting field. Gradually decrease the sorting fields
      // uninte we find something
      for (int fieldsCount = orderFieldNames.Count; fieldsCount >= 1; fieldsCount--)
      {
        Record matchingRec = loadSequentialRecord(currentRec, orderFieldNames, fieldsCount, permanentFilter, false);
        if (matchingRec != null)
        { return matchingRec; }
      }

      return null;
    }

    public Record LoadNextRec(Record currentRec, List<string> orderFieldNames, string permanentFilter)
    {
      // Try to locate a next record by excluding
      // the last sorting field. Gradually decrease the sorting fields
      // uninte we find something
      for (int gf = orderFieldNames.Count; gf >= 1; gf--)
      {
        Record matchingRec = loadSequentialRecord(currentRec, orderFieldNames, gf, permanentFilter, true);
        if (matchingRec != null)
        { return matchingRec; }
      }

      return null;
    }


    private Record loadSequentialRecord(Record currentRec, List<string> fieldNames, int fieldsCount,
                          string permanentFilter, bool next)
    {
      // SELECT * FROM TABLE WHERE
      string sql = "SELECT * FROM `" + this.Name + "` WHERE ";

      //--- Criteria that limit the result at the desiret level (partitioning) ---

      // Add user's criteria
      if (permanentFilter != null && permanentFilter.Length > 0)
      {
        sql += permanentFilter + " AND ";
      }

      //--- Partition criteria  -----
      string fieldValue;
      string compOp;
      for (int f = 0; f < fieldsCount; f++)
      {
        // The partitioning fields are enough to be more or
        // equal to the value of the current logged record

        fieldValue = this.Fields[fieldNames[f]].GetSQLiteValue(database.Driver, currentRec[fieldNames[f]]);

        // Operator: equal for partition fields, but GT/LT for the very last fields
        if (f < fieldsCount - 1)
        { compOp = "="; }
        else
        { compOp = next ? ">" : "<"; }

        // Write expression: <fieldname> <compOp> <fieldValue>
        sql += "`" + fieldNames[f] + "` " + compOp + " " + fieldValue;

        // AND
        if (f < fieldsCount - 1)
        { sql += " AND "; }
      }

      //--- Ordering: increasing for next, decreasing for prev
      sql += " ORDER BY ";
      // The sort direction follows the search direction, so with LIMIT 1 the closest row is
      // returned.
      string direction = next ? "ASC" : "DESC";
      for (int f = 0; f < fieldsCount; f++)
      {
        Field fieldDef = this.Fields[fieldNames[f]];

        // Write expression: <fieldname> <direction>
        sql += "`" + fieldNames[f] + "` " + direction;

        // AND
        if (f < fieldsCount - 1)
        { sql += ", "; }
      }
      //--- Limit one record
      sql += " LIMIT 1";

      // ---------------------------------------------------------
      // This is a proper query as the engine can take
      // full advatage of the composite index, and it will find anything quickly.
      // ---------------------------------------------------------

      // Execute and load to external list class

      List<Record> loadedRecords = new List<Record>();

      database.Driver.ExecuteQuery(sql, this, loadedRecords);

      if (loadedRecords.Count == 0)
      {
        return null;
      }
      else
      {
        return loadedRecords[0];
      }
    }


    /// <summary>
    /// ToFastText()
    /// 
    /// Convert a given Record (Model) to FastText.
    /// 
    /// The FastText class is compatible with XML in many ways,
    /// but not an XML class per se: XML requires all fields (leaves) in a
    /// tree to be text, but FastText allows for any type in a
    /// key-value list (C# Dictionary.)
    /// 
    /// E.g.
    /// 
    /// Model field values are .NET strings :        "ABC"
    /// Model field values are .NET DateTimes :       DateTime(1/1/2018 9:30)
    /// Model field values are .NET Bools :           Bool(false)
    /// XML Node attribute values are .NET strings :  "ABC"
    /// </summary>
    /// <returns></returns>
    public FastText ToFastText(Record record)
    {
      FastText ft = new FastText();

      foreach (Field field in fields)
      {
        // STRING ----------------------------------------------
        if (field.Type == FieldType.String || field.Type == FieldType.Blob)
        {
          string value = Cv.ToString(record[field.Name]);
          ft.Set(field.Name, value);
        }
        // DATETIME --------------------------------------------
        else if (field.Type == FieldType.Date)
        {
          DateTime value = Cv.ToDateTime(record[field.Name]);
          ft.Set(field.Name, value);
        }
        // NUMERIC ---------------------------------------------
        else if (field.Type == FieldType.Numeric)
        {
          if (field.Decimals == 0)
          {
            int value = Cv.ToInteger(record[field.Name]);
            ft.Set(field.Name, value);
          }
          else
          {
            decimal value = Cv.ToDecimal(record[field.Name]);
            ft.Set(field.Name, value);
          }
        }
        // ERROR -----------------------------------------------
        else
        {
          throw new Exception("TableBase.ToFastText(): cannot encode field type '" + field.Type + "'");
        }
      }

      return ft;
    }


    public FastTextCollection ToFastTextCollection(ModelList records)
    {
      FastTextCollection ftc = new FastTextCollection();

      foreach (Record rec in records)
      {
        FastText ft = ToFastText(rec);
        ftc.Add(ft);
      }

      return ftc;
    }
    #endregion


    #region Referential Integrity functionality
    protected List<ForeignReference> foreignReferences = new List<ForeignReference>();
    public List<ForeignReference> ForeignReferences { get { return foreignReferences; } }


    /// <summary>
    /// CanForeignRecordBeDeleted()
    /// 
    /// Decide whether a certain record can be deleted, considering
    /// all other tables that have statically declared foreign key references
    /// to this table.
    /// 
    /// This function is part of the referential integrity code of the current table.
    /// </summary>
    public bool CanForeignRecordBeDeleted(Record foreignRec, string code)
    {
      Type type = foreignRec.GetType();

      foreach (ForeignReference foreignRef in foreignReferences)
      {
        // Stops at the first reference that blocks the deletion, so later references are not
        // consulted.
        if (!foreignRef.CanForeignRecordBeDeleted(foreignRec, code))
        { return false; }
      }

      // All foreign references reported no blockage.
      // The record can be deleted.
      return true;
    }


    /// <summary>
    /// CascadeForeignRecordDeletion() - Delete all child records that reference
    /// the specified record identified by its code.
    /// </summary>
    public void CascadeForeignRecordDeletion(Record foreignRec, string code)
    {
      foreach (ForeignReference foreignRef in foreignReferences)
      {
        foreignRef.CascadeForeignRecordDeletion(foreignRec, code);
      }
    }


    /// <summary>
    /// CanForeignRecordChangeCode()
    /// 
    /// Decide whether a certain record can change its code, which
    /// is a part of primary key, considering all other tables that have
    /// statically declared foreign key references to this table.
    /// 
    /// This function is part of the referential integrity code of
    /// the current table.
    /// 
    /// Return true if code_change operation can proceed,
    /// false if the operation should be blocked because 1 or more named
    /// foreign key references have been found.
    /// </summary>
    public bool CanForeignRecordChangeCode(Record foreignRec, string code)
    {
      foreach (ForeignReference foreignRef in foreignReferences)
      {
        if (!foreignRef.CanForeignRecordChangeCode(foreignRec, code))
        { return false; }
      }

      // All foreign references reported no blockage.
      // The code change can be permitted.
      return true;
    }

    /// <summary>
    /// CascadeForeignRecordCodeChange() - Change all child records that reference
    /// the specified record identified by its current code.
    /// </summary>
    public void CascadeForeignRecordCodeChange(Record foreignRec, string oldCode, string newCode)
    {
      foreach (ForeignReference foreignRef in foreignReferences)
      {
        foreignRef.CascadeForeignRecordCodeChange(foreignRec, oldCode, newCode);
      }
    }

    #endregion
  }
}
