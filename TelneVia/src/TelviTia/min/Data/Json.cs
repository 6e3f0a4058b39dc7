/*
 * Wraps one shared JavaScriptSerializer behind static helpers. Passing omitNullValues to serialize
 * registers a converter that drops null properties for classes of this assembly. A later call
 * without the flag replaces the serializer with a fresh one. The mode chosen by the latest
 * serialize call therefore stays in effect for every following deserialize call, since all of them
 * use the same static Serializer.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelviTia.min.Data {
    public abstract class Json {
        /// <summary>
        /// Shared by all calls and replaced by setupConverters, so code that keeps its own
        /// reference to an earlier instance can hold an outdated serializer.
        /// </summary>
        public static JavaScriptSerializer Serializer { get; private set; } = new JavaScriptSerializer();

        public static T deserialize<T>(string jsonString) {
            return Serializer.Deserialize<T>(jsonString);
        }

        public object deserializeObject(string jsonString) {
            return Serializer.DeserializeObject(jsonString);
        }

        private static List<JavaScriptConverter> converters = new List<JavaScriptConverter>();

        public static string serialize(object obj, bool omitNullValues = false) {
            setupConverters(omitNullValues);
            return Serializer.Serialize(obj);
        }

        public static void serialize(object obj, StringBuilder output, bool omitNullValues = false) {
            setupConverters(omitNullValues);
            Serializer.Serialize(obj, output);
        }

        /// <summary>
        /// Example: serialize(x, true) registers the converter once, and a second serialize(x,
        /// true) skips that because the list is no longer empty. serialize(x, false) then clears
        /// the list and creates a new serializer, which also discards any converters registered on
        /// Serializer from elsewhere.
        /// </summary>
        private static void setupConverters(bool omitNullValues) {
            // Setup converters, when usage changes
            if (omitNullValues && converters.Count == 0) {
                converters.Add(new NullPropertiesConverter());
                Serializer.RegisterConverters(converters);
            } else if (!omitNullValues && converters.Count > 0) {
                converters.Clear();
                Serializer = new JavaScriptSerializer();
            }
        }

        private class NullPropertiesConverter : JavaScriptConverter {
            public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer) {
                // A fresh serializer without this converter does the conversion, so the
                // converter's own Deserialize is not applied to the result.
                return new JavaScriptSerializer().ConvertToType(dictionary, type);
            }

            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer) {
                var result = new Dictionary<string, object>();
                // Only public properties are read, and values that are null or marked ScriptIgnore,
                // and indexers, are left out.
                foreach (var propertyInfo in obj.GetType().GetProperties()) {
                    var ignoreSerialization = propertyInfo.IsDefined(typeof(ScriptIgnoreAttribute), true) || propertyInfo.GetIndexParameters().Length > 0;
                    // Skipped properties are never read, so getters of ignored properties and
                    // indexers are not run.
                    var value = ignoreSerialization ? null : propertyInfo.GetValue(obj, BindingFlags.Public, null, null, null);
                    if (value != null && !ignoreSerialization) {
                        result.Add(propertyInfo.Name, value);
                    }
                }
                return result;
            }

            /// <summary>
            /// Applies only to classes declared in this assembly, so other types, enums and structs
            /// among them, serialize normally.
            /// </summary>
            public override IEnumerable<Type> SupportedTypes => GetType().Assembly.GetTypes().Where(t => t.IsClass);
        }
    }
}
