/*
 * Base class for a single validation check that is tied to a scenario and, optionally, to a
 * property. Callers filter rules with AppliesTo for the operation being validated, then call
 * PerformTest. PerformTest either reads the named public instance property by reflection or, when
 * no name is given, tests the whole object, and in both cases hands the value to the overridable
 * testValue. On failure the message is the custom one when set, otherwise getDefaultErrorMessage,
 * which receives a caption taken from the property's Description attribute or from its name. The
 * base testValue always passes and the base default message is empty, so subclasses supply both.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace EvriRio.Api.BusinessLayer.Validation
{
    public class ValidationRule
    {
        protected ValidationScenario scenario;
        protected string propertyName;
        protected string customErrorMessage;

        /// <summary>
        /// A null or empty customErrorMessage makes failures use getDefaultErrorMessage instead.
        /// </summary>
        public ValidationRule(ValidationScenario scenario,string propertyName,string customErrorMessage=null)
        {
            this.scenario = scenario;
            this.propertyName = propertyName;
            this.customErrorMessage = customErrorMessage;
        }

        public ValidationScenario Scenario { get { return scenario; } }
        public string PropertyName { get { return propertyName; } }
        public string CustomErrorMessage { get { return customErrorMessage; } }

        /// <summary>
        /// Rules are grouped by the operation being validated. Validating Save runs Insert, Update
        /// and Save rules. Validating Update runs Update and Save rules. Validating Insert runs
        /// Insert and Save rules. Delete runs only Delete rules. Any other scenario value matches nothing.
        /// </summary>
        public bool AppliesTo(ValidationScenario validation)
        {
            if (this.scenario == ValidationScenario.Save)
                return validation == ValidationScenario.Insert ||
                       validation == ValidationScenario.Update ||
                       validation == ValidationScenario.Save;
            else if (this.scenario == ValidationScenario.Insert)
                return validation == ValidationScenario.Insert ||
                       validation == ValidationScenario.Save;
            else if (this.scenario == ValidationScenario.Update)
                return validation == ValidationScenario.Update ||
                       validation == ValidationScenario.Save;
            else if (this.scenario == ValidationScenario.Delete)
                return validation == ValidationScenario.Delete;
            else
                return false;
        }

        /// <summary>
        /// A null or empty propertyName tests the object itself; on success errorMessage is always
        /// String.Empty.
        /// </summary>
        public bool PerformTest(object obj, out string errorMessage)
        {
            if (String.IsNullOrEmpty(propertyName))
                return testNonSpecificProperty(obj, out errorMessage);
            else
                return testSpecificProperty(obj, out errorMessage);
        }

        private bool testSpecificProperty(object obj, out string errorMessage)
        {
            // A null obj throws NullReferenceException here.
            Type type = obj.GetType();
            // Only public instance properties are found; a static, non-public or misspelled name
            // throws instead of failing validation.
            PropertyInfo property = type.GetProperty(
                this.propertyName,
                BindingFlags.Instance | BindingFlags.Public);
            if (property == null)
                throw new Exception("Property " + this.propertyName + " not found in class " + type.ToString());

            object propValue = property.GetValue(obj, null);
            if (testValue(propValue))
            {
                errorMessage = String.Empty;
                return true;
            }
            else
            {
                // A custom message takes precedence and skips the caption lookup.
                if (!String.IsNullOrEmpty(customErrorMessage))
                {
                    errorMessage = customErrorMessage;
                    return false;
                }

                string propertyCaption = property.Name;
                // The inherit flag also picks up attributes from overridden base properties, and
                // the first one wins; a property with [Description("VAT number")] gets the caption
                // "VAT number".
                object[] attrs = property.GetCustomAttributes(
                    typeof(DescriptionAttribute),
                    true);
                if (attrs.Length != 0)
                    propertyCaption = ((DescriptionAttribute)attrs[0]).Description;

                errorMessage = getDefaultErrorMessage(propertyCaption);

                return false;
            }
        }

        private bool testNonSpecificProperty(object obj, out string errorMessage)
        {
            if (testValue(obj))
            {
                errorMessage = String.Empty;
                return true;
            }
            else
            {
                if (!String.IsNullOrEmpty(customErrorMessage))
                {
                    errorMessage = customErrorMessage;
                    return false;
                }

                // An object-level rule has no property, so its default message receives an empty
                // caption.
                errorMessage = getDefaultErrorMessage(String.Empty);
                return false;
            }
        }

        /// <summary>
        /// Overrides return false to fail; the base version never fails.
        /// </summary>
        protected virtual bool testValue(object value)
        {
            return true;
        }

        protected virtual string getDefaultErrorMessage(string propertyCaption)
        {
            return String.Empty;
        }
    }
}
