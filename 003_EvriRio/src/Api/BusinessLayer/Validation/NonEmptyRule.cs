/*
 * A validation rule that fails for null, an empty string, int zero, decimal zero and
 * DateTime.MinValue, and passes everything else.
 */
using EvriRio.Api.BusinessLayer.Interfaces;
using System;

namespace EvriRio.Api.BusinessLayer.Validation
{
    class NonEmptyRule : ValidationRule
    {
        public NonEmptyRule(ValidationScenario scenario,
                            string propertyName,
                            string customErrorMessage = null)
            : base(scenario, propertyName, customErrorMessage) { }

        protected override bool testValue(object value)
        {
            if (value == null)
                return false;

            if (value is string && ((string)value).Length == 0)
                return false;

            if (value is int && ((int)value) == 0)
                return false;

            if (value is decimal && ((decimal)value) == decimal.Zero)
                return false;

            if (value is DateTime && ((DateTime)value) == DateTime.MinValue)
                return false;

            // The checks match exact boxed types, so a long or double 0, false, or a
            // whitespace-only string still passes.
            return true;
        }

        protected override string getDefaultErrorMessage(string propertyCaption)
        {
            return "Το \"" + propertyCaption + "\" δεν μπορεί να είναι κενό";
        }
    }
}
