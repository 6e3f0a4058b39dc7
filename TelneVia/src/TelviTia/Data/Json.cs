/*
 * Puts one shared JavaScriptSerializer behind static methods. Each serialize call runs
 * setupConverters first. It registers a null-dropping converter the first time nulls are to be
 * omitted. When a later call keeps nulls, it clears the converter and swaps in a fresh Serializer.
 * The setting therefore lasts until a serialize call with the other flag, and deserialize uses
 * whichever serializer is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;

namespace TelviTia.Data
{
    public abstract class Json
    {
        /// <summary>
        /// The setter is private; setupConverters replaces the instance to drop registered
        /// converters.
        /// </summary>
        public static JavaScriptSerializer Serializer { get; private set; } = new JavaScriptSerializer(); 

        public static T deserialize<T>(string jsonString) => Serializer.Deserialize<T>(jsonString);

        public object deserializeObject(string jsonString) => Serializer.DeserializeObject(jsonString);

        /// <summary>
        /// The list is non-empty only while the converter is registered on Serializer, and
        /// setupConverters tests its count.
        /// </summary>
        private static List<JavaScriptConverter> converters = new List<JavaScriptConverter>();

        public static string serialize(object obj, bool omitNullValues = false)
        {
            setupConverters(omitNullValues);

            return Serializer.Serialize(obj);
        }

        public static void serialize(object obj, StringBuilder output, bool omitNullValues = false)
        {
            setupConverters(omitNullValues);

            Serializer.Serialize(obj, output);
        }

        private static void setupConverters(bool omitNullValues)
        {
            // Example: serialize(x, true) followed by serialize(y, true) registers the converter
            // once, and a later serialize(z) clears it and starts a new serializer.
            if (omitNullValues && converters.Count == 0)
            {
                converters.Add(new NullPropertiesConverter());
                Serializer.RegisterConverters(converters);
            }
            else if(!omitNullValues && converters.Count > 0)
            {
                converters.Clear();
                Serializer = new JavaScriptSerializer();
            }
        }

        /// <summary>
        /// Writes public properties except those marked ScriptIgnore, and drops null values. Only
        /// classes in this assembly are covered; other types still serialize with nulls, and they
        /// deserialize as they would without the converter.
        /// </summary>
        class NullPropertiesConverter : JavaScriptConverter
        {
            public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                // The conversion uses a new serializer without converters, so this converter is
                // not called again for the same type.
                return new JavaScriptSerializer().ConvertToType(dictionary, type);
            }

            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
            {
                var result = new Dictionary<string, object>();
                var properties = obj.GetType().GetProperties();

                foreach (var prop in properties)
                {
                    // Indexers are skipped because GetValue would need index arguments for them.
                    var ignore = prop.IsDefined(typeof(ScriptIgnoreAttribute), true) || prop.GetIndexParameters().Length > 0;
                    var value = ignore ? null : prop.GetValue(obj, BindingFlags.Public, null, null, null);

                    if (value != null && !ignore)
                        result.Add(prop.Name, value);
                }
                return result;
            }

            public override IEnumerable<Type> SupportedTypes
            {
                get { return GetType().Assembly.GetTypes().Where(t => t.IsClass); }
            }
        }
    }
}
