/*
 * Holds settings as a string-keyed bag of objects, which may be nested bundles, and round-trips it
 * through a UTF-8 JSON file. Values go in untyped through SetValue and come back through GetValue,
 * which converts to the requested type. A missing key or a failed conversion returns the caller's
 * default. Save and Load share one serializer setup, so a file is read with the same type-name
 * rules it was written with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Text;
using Altalia.Generator.Common;
using Newtonsoft.Json;

namespace Altalia.Generator.Configuration
{
    [DataContract]
    public class Bundle
    {
        /// <summary>
        /// Json.NET honours DataContract, so this private dictionary is what gets written to JSON.
        /// </summary>
        [DataMember]
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public void SetValue<T>(string key, T value)
        {
            _objects[key] = value;
        }

        /// <summary>
        /// Values read back from JSON can arrive as another primitive type, such as integers as
        /// Int64, so this converts instead of casting; a missing key returns the default without
        /// logging.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            if (_objects.TryGetValue(key, out var ret))
            {
                try
                {
                    if (typeof(T).IsEnum)
                    {
                        var underlyingType = Enum.GetUnderlyingType(typeof(T));
                        var value = Convert.ChangeType(ret, underlyingType);
                        if (Enum.IsDefined(typeof(T), value))
                        {
                            return (T)value;
                        }
                        // An undefined enum value falls through to the general conversion below;
                        // any exception there is caught and the default is returned.
                        ApplicationLog.Warning($"Bundle: unpacking enum failed: {value} is not defined in {typeof(T).Name}");
                    }
                    else if (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        var underlyingType = Nullable.GetUnderlyingType(typeof(T));
                        return (T)Convert.ChangeType(ret, underlyingType);
                    }
                    return (T)Convert.ChangeType(ret, typeof(T));
                }
                catch (Exception e)
                {
                    ApplicationLog.Warning($"Bundle: unpacking object failed: ({typeof(T).Name}){ret?.GetType()}", e);
                }
            }
            return defaultValue;
        }

        public Bundle GetBundle(string key)
        {
            // Storing the result back keeps a freshly created bundle, so writes to the returned
            // bundle are saved with this one.
            var bundle = GetValue(key, new Bundle());
            SetValue(key, bundle);
            return bundle;
        }

        private static JsonSerializerSettings GetSerializerSettings()
        {
            // TypeNameHandling.All writes type names, so nested bundles and other objects are
            // recreated as their own types and not as plain JSON objects.
            return new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                TypeNameHandling = TypeNameHandling.All,
                TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple,
            };
        }
        
        public void Save(string fileName)
        {
            var json = JsonConvert.SerializeObject(this, GetSerializerSettings());
            File.WriteAllText(fileName, json, Encoding.UTF8);
        }

        public static Bundle Load(string fileName)
        {
            return JsonConvert.DeserializeObject<Bundle>(File.ReadAllText(fileName, Encoding.UTF8), GetSerializerSettings());
        }
    }
}
