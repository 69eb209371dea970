/*
 * Holds a lookup request for business objects: the target type, a set of property-name-to-value
 * pairs and a row limit. BusinessObject passes it to its lazy-load event.
 */
using System;
using System.Collections.Generic;

namespace EvriRio.Api.BusinessLayer
{
    public class BusinessCriteria
    {
        private Type businessObjectType;

        private int limit;
        private Dictionary<string, Object> propertiesValues = new Dictionary<string, object>();

        public BusinessCriteria() { }
        public BusinessCriteria(Type businessObjectType, String propertyName, Object propertyValue)
        {
            this.businessObjectType = businessObjectType;

            // Dictionary.Add throws if propertyName is null. The parameterless constructor leaves
            // the dictionary empty and the type null.
            propertiesValues.Add(propertyName, propertyValue);

            this.limit = 0;
        }
        public Type BusinessObjectType
        {
            get { return businessObjectType; }
            set { businessObjectType = value; }
        }
        public Dictionary<string, Object> PropertiesValues
        {
            get { return propertiesValues; }
        }
        public int Limit
        {
            get { return limit; }
            set { limit = value; }
        }
    }
}
