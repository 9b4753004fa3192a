using System.Collections.Generic;
using System.Reflection;

namespace iPhoneUI.Shell
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Sets each public property named by a property config to its value, converted to the
        /// property's type.
        /// </summary>
        public static void SetProperties(this object instance, IEnumerable<PropertyConfig> properties)
        {
            foreach (PropertyConfig property in properties)
            {
                PropertyInfo info = instance.GetType().GetProperty(property.Name);
                info.SetValue(instance, property.GetValue(info.PropertyType), null);
            }
        }
    }
}
