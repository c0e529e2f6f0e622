using System;
using System.Collections;
using System.Reflection;
using System.Text;

namespace Utils
{
    /// <summary>
    /// A readable one-level dump of an object's public properties and fields, for logs.
    /// </summary>
    public static class ObjectDumper
    {
        public static string WriteToString(object value)
        {
            if (value == null)
            {
                return "null";
            }

            Type type = value.GetType();
            var result = new StringBuilder(type.Name + " {");
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // An indexer needs arguments that GetValue is not given here, so indexers are
                // skipped.
                if (property.GetIndexParameters().Length == 0)
                {
                    // Only one level is dumped. A nested object shows through its own ToString.
                    result.AppendFormat(" {0} = {1};", property.Name, ValueText(() => property.GetValue(value)));
                }
            }

            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                result.AppendFormat(" {0} = {1};", field.Name, ValueText(() => field.GetValue(value)));
            }

            return result.Append(" }").ToString();
        }

        /// <summary>
        /// Lists show their items; a getter that throws shows its exception's message.
        /// </summary>
        private static string ValueText(Func<object> getValue)
        {
            try
            {
                object value = getValue();
                // A string is an IEnumerable of chars, so it is excluded here to print it whole.
                if (value is IEnumerable && !(value is string))
                {
                    var items = new StringBuilder("[");
                    foreach (object item in (IEnumerable)value)
                    {
                        // Every item is followed by ", ", so a list of 1 and 2 prints as "[1, 2,
                        // ]" and an empty list as "[]".
                        items.Append(item).Append(", ");
                    }

                    return items.Append("]").ToString();
                }

                return value == null ? "null" : value.ToString();
            }
            catch (Exception e)
            {
                // The enumeration is inside the try as well, so a list that throws while it is
                // read is shown by its message.
                return "<" + e.Message + ">";
            }
        }
    }
}
