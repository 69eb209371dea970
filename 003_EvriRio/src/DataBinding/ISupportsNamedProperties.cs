/*
 * Access to an object's properties by name: list them, test whether one exists or is writable,
 * read its type, and get or set its value as object.
 */
using System;

namespace EvriRio.DataBinding
{
    public interface ISupportsNamedProperties
    {
        bool PropertyExists(string propertyName);
        Type GetPropertyType(string propertyName);
        string[] GetPropertiesNames();
        bool IsPropertyWritable(string propertyName);
        object GetPropertyValue(string propertyName);
        void SetPropertyValue(string propertyName, object value);
    }
}
