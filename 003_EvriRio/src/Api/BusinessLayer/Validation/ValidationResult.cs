/*
 * Collects validation errors, either grouped by property name or kept as overall errors, and
 * reports success only when both collections are empty.
 */
using System;
using System.Collections.Generic;

namespace EvriRio.Api.BusinessLayer.Validation
{
    public class ValidationResult
    {
        private Dictionary<string, List<string>> propertiesErrors = new Dictionary<string, List<string>>();

        private List<string> overallErrors = new List<string>();

        public ValidationResult() { }

        public bool Success
        {
            get { return (propertiesErrors.Count == 0 && overallErrors.Count == 0); }
        }
        
        public Dictionary<string, List<string>> PropertiesErrors
        {
            get { return propertiesErrors; }
        }

        public List<string> OverallErrors
        {
            get { return overallErrors; }
        }

        public void AddError(String message, String propertyName = null)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                OverallErrors.Add(message);
                return;
            }

            // The per-property list is created on the first error for that name. Two errors for
            // Name give PropertiesErrors["Name"] two messages, kept in order.
            if (!propertiesErrors.ContainsKey(propertyName))
                propertiesErrors.Add(propertyName, new List<string>());

            propertiesErrors[propertyName].Add(message);
        }
    }
}
