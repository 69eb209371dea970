/*
 * Base class for objects stored through the mapping layer: it keeps the audit fields, the key the
 * record was loaded or saved under, a dirty flag and a list of validation rules. Property setters
 * report changes through onPropertyChanged, which raises PropertyChanged and then marks the object
 * dirty, so IsDirtyChanged fires once per clean-to-dirty transition until MarkClean is called.
 * Validate runs the before hook, the scenario-matching rules and the after hook against one shared
 * ValidationResult. Related objects are fetched by raising LazyLoadRequired with a
 * BusinessCriteria and taking whatever list the subscriber returns.
 */
using EvriRio.Api.BusinessLayer.Interfaces;
using EvriRio.Api.BusinessLayer.Validation;
using EvriRio.Api.DatabaseLayer;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EvriRio.Api.BusinessLayer
{
    public class BusinessObject : IMappableObject, INotifyPropertyChanged
    {
        /// <summary>
        /// A handler returns the matching objects, or null when it has none; LazilyLoadOne treats
        /// null and an empty list alike.
        /// </summary>
        public delegate BusinessObjectList<BusinessObject> LazyLoadRequiredEventHandler(BusinessCriteria criteria);

        /// <summary>
        /// Null until a factory sets it after a load or insert. It is the key used to find the
        /// stored row on update and delete, and its null state alone drives IsNewRecord.
        /// </summary>
        private ContentValues originalPrimaryKey;
        private DateTime createdAt;
        private String createdBy;
        private DateTime updatedAt;
        private String updatedBy;

        private bool isDirty;

        private List<ValidationRule> validationRules = new List<ValidationRule>();

        public virtual String GetCaption()
        {
            return String.Empty;
        }

        // ==================================================
        // PROPERTIES

        public bool IsNewRecord
        {
            get { return originalPrimaryKey == null; }
        }

        public ContentValues OriginalPrimaryKey
        {
            get { return originalPrimaryKey; }
            set { originalPrimaryKey = value; }
        }

        public DateTime CreatedAt
        {
            get { return createdAt; }
            set
            {
                // Because of this equality check, assigning the current value raises no event and
                // leaves IsDirty unchanged; the other audit setters follow the same pattern.
                if (value != createdAt)
                {
                    createdAt = value;
                    onPropertyChanged("CreatedAt");
                }
            }
        }

        public String CreatedBy
        {
            get { return createdBy; }
            set
            {
                if (value != createdBy)
                {
                    createdBy = value;
                    onPropertyChanged("CreatedBy");
                }
            }
        }

        public DateTime UpdatedAt
        {
            get { return updatedAt; }
            set
            {
                if (value != updatedAt)
                {
                    updatedAt = value;
                    onPropertyChanged("UpdatedAt");
                }
            }
        }

        public String UpdatedBy
        {
            get { return updatedBy; }
            set
            {
                if (value != updatedBy)
                {
                    updatedBy = value;
                    onPropertyChanged("UpdatedBy");
                }
            }
        }

        // ==================================================
        // EVENTS 

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void onPropertyChanged(String propertyName)
        {
            // Subscribers are notified before the dirty flag changes, so a PropertyChanged handler
            // still sees IsDirty as it was before this change.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            markDirty();
        }

        public bool IsDirty
        {
            get { return isDirty; }
        }

        public event EventHandler IsDirtyChanged;
        protected virtual void onDirtyChanged()
        {
            if (IsDirtyChanged != null)
                IsDirtyChanged(this, EventArgs.Empty);
        }

        protected void markDirty()
        {
            // Only the first change after a clean state flips the flag; three property changes in
            // a row raise IsDirtyChanged once.
            if (!isDirty)
            {
                isDirty = true;
                onDirtyChanged();
            }
        }

        public void MarkClean()
        {
            if (isDirty)
            {
                isDirty = false;
                onDirtyChanged();
            }
        }

        // ==================================================
        // VALIDATION

        public List<ValidationRule> ValidationRules
        {
            get { return validationRules; }
        }

        public void Validate(ValidationScenario scenario, ValidationResult result)
        {
            onBeforeValidate(scenario, result);
            onValidate(scenario, result);
            onAfterValidate(scenario, result);
        }

        protected virtual void onValidate(ValidationScenario scenario, ValidationResult result)
        {
            String errorMessage = String.Empty;

            foreach (ValidationRule rule in validationRules)
            {
                // Every applicable rule is tested with no early exit, so one call can add several
                // errors; each is filed under the rule's PropertyName.
                if (rule.AppliesTo(scenario) && !rule.PerformTest(this, out errorMessage))
                    result.AddError(errorMessage, rule.PropertyName);
            }
        }

        protected virtual void onBeforeValidate(ValidationScenario scenario, ValidationResult result)
        {
        }

        protected virtual void onAfterValidate(ValidationScenario scenario, ValidationResult result)
        {
        }

        // ==================================================
        // LAZY LOAD

        protected BusinessObject LazilyLoadOne(BusinessCriteria criteria)
        {
            BusinessObjectList<BusinessObject> coll = onLazyLoadRequired(criteria);
            // No subscriber, a null list or an empty list all give null; otherwise only the first
            // element is returned.
            if (coll == null || coll.Count == 0)
                return null;

            return coll[0];
        }

        protected BusinessObjectList<BusinessObject> LazilyLoadList(BusinessCriteria criteria)
        {
            return onLazyLoadRequired(criteria);
        }

        public event LazyLoadRequiredEventHandler LazyLoadRequired;
        protected virtual BusinessObjectList<BusinessObject> onLazyLoadRequired(BusinessCriteria criteria)
        {
            if (LazyLoadRequired == null)
                return null;

            return LazyLoadRequired(criteria);
        }
    }
}
