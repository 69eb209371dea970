/*
 * A validation rule that passes when the value's string form equals one of an allowed list,
 * ignoring case. Its default message lists the allowed values.
 */
using EvriRio.Api.BusinessLayer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvriRio.Api.BusinessLayer.Validation
{
    class SpecificValuesRule : ValidationRule
    {
        private IEnumerable<String> values;

        public SpecificValuesRule(ValidationScenario scenario,
                                    string propertyName,
                                    IEnumerable<String> values,
                                    string customErrorMessage = null)
            : base(scenario, propertyName, customErrorMessage)
        {
            this.values = values;
        }

        protected override bool testValue(object value)
        {
            String temp = String.Empty;

            // Null is compared as an empty string, so it passes only if the list contains an empty
            // entry.
            if (value != null)
                temp = Convert.ToString(value);

            bool ret = false;
            foreach (String val in values)
            {
                // String.Compare is called with ignoreCase true, so a value of "a" matches an
                // allowed "A"; the search stops at the first match.
                if (String.Compare(val, temp, true) == 0)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        protected override string getDefaultErrorMessage(string propertyCaption)
        {
            return "Η τιμή του \"" + propertyCaption + "\" πρέπει να είναι μία από τις: " + String.Join(", ", values);
        }
    }
}
