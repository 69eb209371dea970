/*
 * Generic data access for one business object type, driven by primaryMapping and a Database. Load
 * and LoadAll build objects through Create, copy each row into them with the mapping, record the
 * original key and mark them clean. Save picks insert or update from IsNewRecord, then validates,
 * stamps audit fields, writes and marks clean; Delete validates and removes by the original key. A
 * validation failure throws ValidationFailedException before anything is written. primaryMapping
 * starts with no table name, key names or property mappings, so these must be filled before the
 * data methods are called.
 */
using EvriRio.Api.BusinessLayer.Interfaces;
using EvriRio.Api.BusinessLayer.Validation;
using EvriRio.Api.DatabaseLayer;
using System;
using System.Collections.Generic;

namespace EvriRio.Api.BusinessLayer
{
    public class BusinessObjectFactory<BO> : IObjectTableMapper<BO> where BO : BusinessObject, new()
    {
        protected Database database;
        protected String username;
        protected List<ObjectTableMapping> tableMappings = new List<ObjectTableMapping>();
        protected ObjectTableMapping primaryMapping = new ObjectTableMapping();

        public BusinessObjectFactory(Database database, String username)
        {
            this.database = database;
            this.username = username;
        }

        public virtual BO Create()
        {
            BO obj = new BO();
            // onAfterCreate runs before the lazy-load handler is attached. Load and LoadAll also
            // go through Create, so the hook sees every object this factory builds.
            onAfterCreate(obj);

            obj.LazyLoadRequired += new BusinessObject.LazyLoadRequiredEventHandler(businessObject_LazyLoadRequired);

            return obj;
        }

        public virtual BO Load(ContentValues primaryKey)
        {
            DbCriteria criteria = primaryKey.CreateCriteria();
            // Caps the query at one row. If the callback never runs, ret comes back with default
            // values and a null OriginalPrimaryKey, so IsNewRecord stays true.
            criteria.Limit = 1;

            BO ret = Create();

            database.Load(primaryMapping.TableName, criteria,
                            delegate(ContentValues cv)
                            {
                                primaryMapping.SetContentValues(cv, ret);
                                ret.OriginalPrimaryKey = primaryMapping.GetPrimaryKey(ret);
                            }
                         );

            // SetContentValues goes through the property setters, which mark the object dirty, so
            // the flag is cleared only after the row has been copied in.
            ret.MarkClean();

            onAfterLoad(ret);

            return ret;
        }

        public virtual void LoadAll(IList<BO> target)
        {
            DbCriteria criteria = new DbCriteria();
            // The list is emptied before the load starts. Each row gets its own object, which is
            // cleaned before onAfterLoad and added to the list last.
            target.Clear();

            database.Load(primaryMapping.TableName, criteria,
                            delegate(ContentValues cv)
                            {
                                BO obj = Create();

                                primaryMapping.SetContentValues(cv, obj);
                                obj.OriginalPrimaryKey = primaryMapping.GetPrimaryKey(obj);
                                obj.MarkClean();

                                onAfterLoad(obj);

                                target.Add(obj);
                            }
                         );
        }

        public virtual void Save(BO obj)
        {
            onBeforeSave(obj);

            if (obj.IsNewRecord)
            {
                // Validation runs before setAuditingProperties, so rules see the audit fields as
                // they were before this save.
                validateObject(obj, ValidationScenario.Insert);
                setAuditingProperties(obj, true);

                onBeforeInsert(obj);
                insertInDatabase(obj);

                // Read after insertInDatabase so that a key filled from the auto-incremented value
                // is part of the stored original key.
                obj.OriginalPrimaryKey = primaryMapping.GetPrimaryKey(obj);
                obj.MarkClean();

                onAfterInsert(obj);
            }
            else
            {
                validateObject(obj, ValidationScenario.Update);
                setAuditingProperties(obj, false);

                onBeforeUpdate(obj);
                // The row is found by OriginalPrimaryKey, which this branch does not refresh, so
                // an edited key property is written into the row stored under the earlier key.
                updateDatabase(obj);
                obj.MarkClean();

                onAfterUpdate(obj);
            }

            onAfterSave(obj);
        }

        public virtual void Delete(BO obj)
        {
            if (obj.IsNewRecord)
                throw new Exception("Cannot delete a non-saved object");

            // A failing Delete-scenario rule throws before either hook or the database call runs.
            validateObject(obj, ValidationScenario.Delete);
            // The onBeforeDelete and onAfterDelete hooks run around the database delete.
            onBeforeDelete(obj);
            deleteFromDatabase(obj);
            onAfterDelete(obj);
        }

        // =================

        protected virtual void onAfterCreate(BO obj)
        {
        }

        protected virtual void onAfterLoad(BO obj)
        {
        }

        protected virtual void onBeforeValidate(BO obj, ValidationScenario scenario)
        {
        }

        protected virtual void onAfterValidate(BO obj, ValidationScenario scenario)
        {
        }

        protected virtual void onBeforeSave(BO obj)
        {
        }

        protected virtual void onBeforeInsert(BO obj)
        {
        }

        protected virtual void onAfterInsert(BO obj)
        {
        }

        protected virtual void onBeforeUpdate(BO obj)
        {
        }

        protected virtual void onAfterUpdate(BO obj)
        {
        }

        protected virtual void onAfterSave(BO obj)
        {
        }

        protected virtual void onBeforeDelete(BO obj)
        {
        }

        protected virtual void onAfterDelete(BO obj)
        {
        }

        // --------------------

        BusinessObjectList<BusinessObject> businessObject_LazyLoadRequired(BusinessCriteria criteria)
        {
            throw new NotImplementedException();
        }

        // ==============================

        protected virtual void validateObject(BO obj, ValidationScenario scenario)
        {
            onBeforeValidate(obj, scenario);

            ValidationResult result = new ValidationResult();
            obj.Validate(scenario, result);

            // onAfterValidate is reached only on success; the exception carries the object, the
            // scenario and the full result.
            if (!result.Success)
                throw new ValidationFailedException(obj, scenario, result);

            onAfterValidate(obj, scenario);
        }

        protected void setAuditingProperties(BO obj, bool insert)
        {
            if (insert)
            {
                // DateTime.Now is local time. These setters mark the object dirty, which Save
                // clears right after the write.
                obj.CreatedAt = DateTime.Now;
                obj.CreatedBy = username;
            }
            else
            {
                obj.UpdatedAt = DateTime.Now;
                obj.UpdatedBy = username;
            }
        }

        protected virtual void insertInDatabase(BO obj)
        {
            ContentValues values = primaryMapping.GetContentValues(obj);
            database.Insert(primaryMapping.TableName, values);

            if (!String.IsNullOrEmpty(primaryMapping.AutoIncrementedPropertyName))
            {
                // Read immediately after Insert on the same Database, then converted back through
                // the property's hint by SetAutoIncrementedValue.
                Object value = database.GetAutoIncrementedValue();
                primaryMapping.SetAutoIncrementedValue(obj, value);
            }
        }

        protected virtual void updateDatabase(BO obj)
        {
            ContentValues values = primaryMapping.GetContentValues(obj);
            database.Update(primaryMapping.TableName, obj.OriginalPrimaryKey, values);
        }

        protected virtual void deleteFromDatabase(BO obj)
        {
            database.Delete(primaryMapping.TableName, obj.OriginalPrimaryKey);
        }
    }
}
