/*
 * Describes how one class's public properties map to the columns of a table, and moves values
 * between an object and a ContentValues by reflection. Each PropertyMapping pairs a property name
 * with a field name and a hint that converts booleans and dates on the way to the column
 * (PropertyToField) and back (FieldToProperty). GetContentValues reads every mapped property for
 * an insert or update, and SetContentValues writes a row into the object through its setters.
 * GetPrimaryKey and SetAutoIncrementedValue work on the properties named by
 * PrimaryKeyPropertiesNames and AutoIncrementedPropertyName, which must also appear among the
 * mappings.
 */
using EvriRio.Api.DatabaseLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data;

namespace EvriRio.Api.BusinessLayer
{
    public class ObjectTableMapping
    {
        /// <summary>
        /// Lookups by property name use List.Find and so take the first match. GetContentValues
        /// writes every entry, so a later mapping with the same field name overwrites an earlier
        /// one.
        /// </summary>
        protected List<PropertyMapping> propertiesMappings = new List<PropertyMapping>();

        public string TableName { get; set; }

        /// <summary>
        /// Must be set before GetPrimaryKey is called; that method walks this array in order.
        /// </summary>
        public string[] PrimaryKeyPropertiesNames { get; set; }

        /// <summary>
        /// Null or empty means there is no auto-incremented column; SetAutoIncrementedValue and the
        /// factory's insert both skip that step then.
        /// </summary>
        public string AutoIncrementedPropertyName { get; set; }

        public IList<PropertyMapping> PropertiesMappings
        {
            get { return propertiesMappings; }
        }

        // ==========================

        protected List<PropertyMapping> getDefaultPropertiesMappings(Type businessObjectType)
        {
            // Builds a fresh list that is not stored in propertiesMappings. It covers every public
            // instance property, inherited ones included, except IsNewRecord and
            // OriginalPrimaryKey, each with hint None.
            List<PropertyMapping> def = new List<ObjectTableMapping.PropertyMapping>();

            PropertyInfo[] properties = businessObjectType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo pi in properties)
            {
                if (pi.Name == "IsNewRecord" || pi.Name == "OriginalPrimaryKey")
                    continue;
                string propName = pi.Name;
                // For example, CreatedAt maps to created_at.
                string fieldName = convertCamelCaseToUnderscored(pi.Name);
                def.Add(new PropertyMapping(propName, fieldName, PropertyHint.None));
            }

            return def;
        }

        /// <summary>
        /// An underscore goes only where a lower-case letter is followed by an upper-case one:
        /// UpdatedBy gives updated_by, but HTTPCode gives httpcode and Line2Name gives line2name. A
        /// null input returns null, and a one-character name is just lower-cased.
        /// </summary>
        private String convertCamelCaseToUnderscored(String value)
        {
            if (value == null)
                return null;

            if (value.Length == 1)
                return value.ToLowerInvariant();

            var sb = new StringBuilder();
            sb.Append(value[0]);

            for (int i = 1; i < value.Length; ++i)
            {
                if (Char.IsLower(value[i - 1]) && Char.IsUpper(value[i]))
                    sb.Append('_');

                sb.Append(value[i]);
            }

            return sb.ToString().ToLower();
        }

        // ===========================

        public ContentValues GetPrimaryKey(Object obj)
        {
            ContentValues ret = new ContentValues();

            foreach (String propertyName in PrimaryKeyPropertiesNames)
            {
                // A key property without a mapping and a mapping whose property the object lacks
                // both throw, so no partial key is returned.
                PropertyMapping mapping = propertiesMappings.Find(m => m.PropertyName == propertyName);
                if (mapping == null)
                    throw new Exception("No field mapping found for property \"" + propertyName + "\"");

                PropertyInfo pi = obj.GetType().GetProperty(mapping.PropertyName);
                if (pi == null)
                    throw new Exception("Property \"" + mapping.PropertyName + "\" not found in class \"" + obj.GetType().ToString() + "\"");

                Object pk = pi.GetValue(obj, null);
                // Keyed by column name and converted by the hint, so the key matches what
                // GetContentValues would write for the same property.
                ret[mapping.FieldName] = mapping.PropertyToField(pk);
            }

            return ret;
        }

        public void SetAutoIncrementedValue(Object obj, Object value)
        {
            if (String.IsNullOrEmpty(AutoIncrementedPropertyName))
                return;

            PropertyMapping mapping = propertiesMappings.Find(m => m.PropertyName == AutoIncrementedPropertyName);
            if (mapping == null)
                throw new Exception("No field mapping found for property \"" + AutoIncrementedPropertyName + "\"");

            PropertyInfo pi = obj.GetType().GetProperty(AutoIncrementedPropertyName);
            if (pi == null)
                throw new Exception("Property \"" + AutoIncrementedPropertyName + "\" not found");

            // With hint None the database value is assigned as is. PropertyInfo.SetValue then
            // throws ArgumentException if its type differs from the property's, for example a long
            // for an int property.
            value = mapping.FieldToProperty(value);
            pi.SetValue(obj, value, null);
        }

        // ========================

        public virtual ContentValues GetContentValues(Object obj)
        {
            ContentValues ret = new ContentValues();

            foreach (PropertyMapping mapping in propertiesMappings)
            {
                PropertyInfo pi = obj.GetType().GetProperty(mapping.PropertyName);
                if (pi == null)
                    throw new Exception("Property \"" + mapping.PropertyName + "\" not found in class \"" + obj.GetType().ToString() + "\"");

                Object propValue = pi.GetValue(obj, null);
                // A property the object lacks throws before anything is returned, so the caller
                // gets either the complete set or an exception.
                propValue = mapping.PropertyToField(propValue);

                ret[mapping.FieldName] = propValue;
            }

            return ret;
        }

        public virtual void SetContentValues(ContentValues values, Object obj)
        {
            foreach (PropertyMapping mapping in propertiesMappings)
            {
                PropertyInfo pi = obj.GetType().GetProperty(mapping.PropertyName);
                if (pi == null)
                    throw new Exception("Property \"" + mapping.PropertyName + "\" not found in class \"" + obj.GetType().ToString() + "\"");

                Object propValue = values[mapping.FieldName];
                propValue = mapping.FieldToProperty(propValue);

                // Assignment goes through the public setters, so change events fire and the object
                // turns dirty; the factory calls MarkClean afterwards.
                pi.SetValue(obj, propValue, null);
            }
        }

        public DbCriteria ConvertCriteria(BusinessCriteria criteria)
        {
            return null;
        }

        /// <summary>
        /// None passes values through unchanged in both directions; each other hint selects its own
        /// branch in PropertyToField and FieldToProperty.
        /// </summary>
        public enum PropertyHint { None,
                                        /// <summary>
                                        /// Convert bool values to 1 = true, 0 = false
                                        /// </summary>
                                        BooleanAsInt,

                                        /// <summary>
                                        /// N to true, O to false
                                        /// </summary>
                                        BooleanAsNO,

                                        /// <summary>
                                        /// Y to true, N to false
                                        /// </summary>
                                        BooleanAsYN,

                                        /// <summary>
                                        /// T to true, F to false
                                        /// </summary>
                                        BooleanAsTF,

                                        /// <summary>
                                        /// Convert DateTime values to yyyy-MM-dd
                                        /// </summary>
                                        SqlDateWithoutTime,

                                        /// <summary>
                                        /// Convert DateTime values to yyyy-MM-dd HH:mm:ss
                                        /// </summary>
                                        SqlDateWithTime,

                                        /// <summary>
                                        /// Convert DateTime values from/to Windows file time integers
                                        /// </summary>
                                        DateAsUnixInteger,

                                        EnumAsString,

                                        EnumAsNumber,

                                       /// <summary>
                                       /// To be used for Enums with FlagsAttribute, with values defined in number of 1, 2, 4, 8, ...
                                       /// </summary>
                                        EnumAsCode
        }

        public class PropertyMapping
        {
            public string PropertyName;
            public string FieldName;
            /// <summary>
            /// Chooses the branch in PropertyToField and FieldToProperty; a value outside the
            /// declared enum members makes both methods throw.
            /// </summary>
            public PropertyHint Hint;

            public PropertyMapping(String propertyName, String fieldName, PropertyHint hint = PropertyHint.None)
            {
                this.PropertyName = propertyName;
                this.FieldName = fieldName;
                this.Hint = hint;
            }

            public Object PropertyToField(Object value)
            {
                if (Hint == PropertyHint.None)
                    return value;

                if (Hint == PropertyHint.BooleanAsInt)
                    return Convert.ToBoolean(value) == false ? 0 : 1;

                if (Hint == PropertyHint.BooleanAsNO)
                    return Convert.ToBoolean(value) == false ? "O" : "N";

                if (Hint == PropertyHint.BooleanAsYN)
                    return Convert.ToBoolean(value) == false ? "N" : "Y";

                if (Hint == PropertyHint.BooleanAsTF)
                    return Convert.ToBoolean(value) == false ? "F" : "T";

                if (Hint == PropertyHint.SqlDateWithoutTime)
                {
                    // Null and DateTime.MinValue both become the all-zero date string; other
                    // values are formatted year-month-day with no time part.
                    if (value == null)
                        return "0000-00-00";

                    DateTime value2 = Convert.ToDateTime(value);
                    if (value2 == DateTime.MinValue)
                        return "0000-00-00";
                    else
                        return value2.ToString("yyyy-MM-dd");
                }

                if (Hint == PropertyHint.SqlDateWithTime)
                {
                    if (value == null)
                        return "0000-00-00 00:00:00";

                    DateTime value2 = Convert.ToDateTime(value);

                    // Same rule as above, with the time appended in 24-hour form.
                    if (value2 == DateTime.MinValue)
                        return "0000-00-00 00:00:00";
                    else
                        return value2.ToString("yyyy-MM-dd HH:mm:ss");
                }

                if (Hint == ObjectTableMapping.PropertyHint.DateAsUnixInteger)
                {
                    if (value == null)
                        return (long)0;

                    DateTime value2 = Convert.ToDateTime(value);

                    // Null and DateTime.MinValue both become 0. Other values go through
                    // ToFileTime, which treats the value as local time and returns UTC file-time
                    // ticks of 100 nanoseconds.
                    if (value2 == DateTime.MinValue)
                        return (long)0;
                    else
                        return value2.ToFileTime();
                }

                if (Hint == PropertyHint.EnumAsNumber)
                    throw new NotImplementedException();

                if (Hint == PropertyHint.EnumAsString)
                    throw new NotImplementedException();

                if (Hint == PropertyHint.EnumAsCode)
                    throw new NotImplementedException();

                throw new Exception("Unknown Hint " + Hint.ToString());
            }

            public Object FieldToProperty(Object value)
            {
                if (Hint == ObjectTableMapping.PropertyHint.None)
                    return value;

                if (Hint == ObjectTableMapping.PropertyHint.BooleanAsInt)
                    return Convert.ToInt32(value) != 0 ? true : false;

                if (Hint == ObjectTableMapping.PropertyHint.BooleanAsNO)
                {
                    String temp = Convert.ToString(value);
                    // Convert.ToString turns null into an empty string, which reads as false. Here
                    // and in the two branches below, only the first character counts, matched in
                    // either case against a Latin letter and its look-alike Greek letter. Under
                    // BooleanAsYN, "Yes" gives true and "no" gives false.
                    if (temp.Length == 0)
                        return false;

                    return (temp[0] == 'n' || temp[0] == 'N' || temp[0] == 'Ν' || temp[0] == 'ν');
                }

                if (Hint == ObjectTableMapping.PropertyHint.BooleanAsYN)
                {
                    String temp = Convert.ToString(value);
                    if (temp.Length == 0)
                        return false;

                    return (temp[0] == 'y' || temp[0] == 'Y' || temp[0] == 'Υ' || temp[0] == 'υ');
                }

                if (Hint == ObjectTableMapping.PropertyHint.BooleanAsTF)
                {
                    String temp = Convert.ToString(value);
                    if (temp.Length == 0)
                        return false;

                    return (temp[0] == 't' || temp[0] == 'T' || temp[0] == 'Τ' || temp[0] == 'τ');
                }

                if (Hint == ObjectTableMapping.PropertyHint.SqlDateWithoutTime)
                    throw new NotImplementedException();

                if (Hint == ObjectTableMapping.PropertyHint.SqlDateWithTime)
                    throw new NotImplementedException();

                if (Hint == ObjectTableMapping.PropertyHint.DateAsUnixInteger)
                {
                    long value2 = Convert.ToInt64(value);
                    // 0 reads back as DateTime.MinValue, the inverse of PropertyToField; other
                    // values go through DateTime.FromFileTime, which returns local time.
                    if (value2 == 0)
                        return DateTime.MinValue;
                    else
                        return DateTime.FromFileTime(value2);
                }

                if (Hint == ObjectTableMapping.PropertyHint.EnumAsNumber)
                    throw new NotImplementedException();

                if (Hint == ObjectTableMapping.PropertyHint.EnumAsString)
                    throw new NotImplementedException();

                if (Hint == ObjectTableMapping.PropertyHint.EnumAsCode)
                    throw new NotImplementedException();

                throw new Exception("Unknown Hint " + Hint.ToString());
            }
        }
    }
}
