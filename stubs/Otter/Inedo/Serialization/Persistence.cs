// Replaces the SDK's persisted-object XML serializer (Persistence, [Persistent], [PersistFrom],
// [SlimSerializable], ICustomPersistentSerializer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Xml.Linq;
using Inedo.Security;
using Privobex;

namespace Inedo.Serialization
{
    /// <summary>
    /// Marks a property that is written to and read from persisted-object XML.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class PersistentAttribute : Attribute
    {
        /// <summary>When true, the value is stored encrypted with <see cref="Encrypter.Default"/> if a key is configured.</summary>
        public bool Encrypted { get; set; }
        /// <summary>A type implementing <see cref="ICustomPersistentSerializer"/> that writes and reads this property.</summary>
        public Type CustomSerializer { get; set; }
    }

    /// <summary>
    /// Gives an older type name whose persisted XML is read as this type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class PersistFromAttribute : Attribute
    {
        public PersistFromAttribute(string typeName) => this.TypeName = typeName;
        public string TypeName { get; }
    }

    /// <summary>
    /// Marks a property that travels with a service message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class SlimSerializableAttribute : Attribute
    {
    }

    /// <summary>Receives the stored properties that a persisted type no longer declares.</summary>
    public interface IMissingPersistentPropertyHandler
    {
        void OnDeserializedMissingProperties(IReadOnlyDictionary<string, string> missingProperties);
    }

    public interface ICustomPersistentSerializer
    {
        /// <summary>Returns the property's stored form: an <see cref="XNode"/> or a value written as text.</summary>
        object Serialize(object instance);
        object Deserialize(XElement element);
    }

    /// <summary>
    /// Writes an object's [Persistent] properties as XML and builds the object back from it. The
    /// root element is &lt;Object Type="full type name, assembly"&gt; with one child per non-null
    /// property. A collection holds one &lt;Item&gt; per entry; an IDictionary&lt;string, string&gt;
    /// (only read: the old job template format holds one) is read from one
    /// &lt;Item Key="name"&gt;value&lt;/Item&gt; per entry.
    /// </summary>
    public static class Persistence
    {
        private const string ObjectElement = "Object";

        public static IEnumerable<PropertyInfo> GetPersistentProperties(Type type, bool inherit)
        {
            var flags = BindingFlags.Public | BindingFlags.Instance;
            if (!inherit)
                flags |= BindingFlags.DeclaredOnly;
            return type.GetProperties(flags).Where(p => p.IsDefined(typeof(PersistentAttribute), true) && p.GetIndexParameters().Length == 0);
        }

        public static string SerializeToPersistedObjectXml(object instance)
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));
            return SerializeObject(instance).ToString(SaveOptions.DisableFormatting);
        }

        public static object DeserializeFromPersistedObjectXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                throw new ArgumentNullException(nameof(xml));
            return DeserializeObject(XElement.Parse(xml));
        }
        /// <summary>
        /// Returns null (instead of throwing) for blank or unreadable XML, or XML of another type,
        /// unless <paramref name="throwOnError"/> is true.
        /// </summary>
        public static T DeserializeFromPersistedObjectXml<T>(string xml, bool throwOnError = false) where T : class
        {
            try
            {
                var result = DeserializeFromPersistedObjectXml(xml);
                if (result is T t)
                    return t;
                throw new InvalidCastException($"The persisted object is a {result.GetType().FullName}, not a {typeof(T).FullName}.");
            }
            catch when (!throwOnError)
            {
                return null;
            }
        }

        /// <summary>
        /// True when the XML names exactly type <typeparamref name="T"/> (not a subclass).
        /// </summary>
        public static bool IsExactType<T>(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return false;
            try
            {
                return ResolveType((string)XElement.Parse(xml).Attribute("Type")) == typeof(T);
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
        }

        private static XElement SerializeObject(object instance)
        {
            var type = instance.GetType();
            var element = new XElement(ObjectElement, new XAttribute("Type", type.FullName + ", " + type.Assembly.GetName().Name));
            foreach (var prop in GetPersistentProperties(type, true))
            {
                var value = prop.GetValue(instance);
                if (value == null)
                    continue;

                var attr = prop.GetCustomAttribute<PersistentAttribute>(true);
                var propElement = new XElement(prop.Name);
                if (attr.CustomSerializer != null)
                {
                    var stored = ((ICustomPersistentSerializer)Activator.CreateInstance(attr.CustomSerializer, true)).Serialize(value);
                    if (stored is XNode node)
                        propElement.Add(node);
                    else if (stored is IEnumerable<XNode> nodes)
                        propElement.Add(nodes);
                    else if (stored != null)
                        propElement.Value = stored.ToString();
                }
                else
                {
                    WriteValue(propElement, value);
                }

                if (attr.Encrypted && Encrypter.Default != null)
                {
                    var plain = PrivobexLib.UTF8Encoding.GetBytes(propElement.ToString(SaveOptions.DisableFormatting));
                    propElement = new XElement(prop.Name, new XAttribute("Encrypted", "true"), Convert.ToBase64String(Encrypter.Default.Encrypt(plain)));
                }

                element.Add(propElement);
            }
            return element;
        }

        private static void WriteValue(XElement target, object value)
        {
            if (TryFormatSimple(value, out var text))
            {
                target.Value = text;
            }
            else if (value is IEnumerable items)
            {
                foreach (var item in items)
                {
                    var itemElement = new XElement("Item");
                    if (item != null)
                        WriteValue(itemElement, item);
                    else
                        itemElement.Add(new XAttribute("Null", "true"));
                    target.Add(itemElement);
                }
            }
            else
            {
                target.Add(SerializeObject(value));
            }
        }

        private static object DeserializeObject(XElement element)
        {
            if (element.Name.LocalName != ObjectElement)
                throw new FormatException($"Expected a persisted object element, found <{element.Name}>.");

            var typeName = (string)element.Attribute("Type");
            var type = ResolveType(typeName) ?? throw new InvalidOperationException($"Persisted type \"{typeName}\" was not found.");
            var instance = Activator.CreateInstance(type, true);

            var props = GetPersistentProperties(type, true).ToDictionary(p => p.Name);
            var missing = new Dictionary<string, string>();
            foreach (var propElement in element.Elements())
            {
                if (!props.TryGetValue(propElement.Name.LocalName, out var prop))
                {
                    // Stored properties the type no longer has go to its IMissingPersistentPropertyHandler:
                    // an element holding elements as its XML, any other as its text.
                    missing[propElement.Name.LocalName] = propElement.HasElements ? propElement.ToString(SaveOptions.DisableFormatting) : propElement.Value;
                    continue;
                }

                var source = propElement;
                if ((string)propElement.Attribute("Encrypted") == "true")
                {
                    if (Encrypter.Default == null)
                        throw new InvalidOperationException($"Property {prop.Name} is encrypted, but no encryption key is configured.");
                    var plain = Encrypter.Default.Decrypt(Convert.FromBase64String(propElement.Value));
                    source = XElement.Parse(PrivobexLib.UTF8Encoding.GetString(plain));
                }

                var attr = prop.GetCustomAttribute<PersistentAttribute>(true);
                object value = attr.CustomSerializer != null
                    ? ((ICustomPersistentSerializer)Activator.CreateInstance(attr.CustomSerializer, true)).Deserialize(source)
                    : ReadValue(source, prop.PropertyType);

                var setter = prop.GetSetMethod(true);
                if (setter != null)
                    setter.Invoke(instance, new[] { value });
                else
                    type.GetField($"<{prop.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(instance, value);
            }
            if (missing.Count > 0 && instance is IMissingPersistentPropertyHandler handler)
                handler.OnDeserializedMissingProperties(missing);
            return instance;
        }

        private static object ReadValue(XElement source, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (IsSimple(underlying))
                return ParseSimple(source.Value, underlying);

            var child = source.Element(ObjectElement);
            if (child != null)
                return DeserializeObject(child);
            if (type == typeof(IDictionary<string, string>))
                return source.Elements("Item").ToDictionary(i => (string)i.Attribute("Key"), i => i.Value);

            var itemType = type.IsArray ? type.GetElementType() : type.GetInterfaces().Concat(new[] { type })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
            if (itemType == null)
                throw new NotSupportedException($"Cannot read a persisted value of type {type.FullName}.");

            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            foreach (var item in source.Elements("Item"))
                list.Add((string)item.Attribute("Null") == "true" ? null : ReadValue(item, itemType));

            if (type.IsArray)
            {
                var array = Array.CreateInstance(itemType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (type.IsAssignableFrom(list.GetType()))
                return list;
            var collection = Activator.CreateInstance(type);
            var add = type.GetMethod("Add", new[] { itemType });
            foreach (var item in list)
                add.Invoke(collection, new[] { item });
            return collection;
        }

        private static bool IsSimple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
            || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(Version) || t == typeof(byte[]) || t == typeof(SecureString);

        private static bool TryFormatSimple(object value, out string text)
        {
            text = value switch
            {
                string s => s,
                byte[] b => Convert.ToBase64String(b),
                DateTime d => d.ToString("o", CultureInfo.InvariantCulture),
                DateTimeOffset d => d.ToString("o", CultureInfo.InvariantCulture),
                SecureString s => AH.Unprotect(s),
                Enum e => e.ToString(),
                IFormattable f when IsSimple(value.GetType()) => f.ToString(null, CultureInfo.InvariantCulture),
                _ when IsSimple(value.GetType()) => value.ToString(),
                _ => null
            };
            return text != null;
        }

        private static object ParseSimple(string text, Type t)
        {
            if (t == typeof(string))
                return text;
            if (t == typeof(byte[]))
                return Convert.FromBase64String(text);
            if (t.IsEnum)
                return Enum.Parse(t, text, true);
            if (t == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(DateTimeOffset))
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (t == typeof(Guid))
                return Guid.Parse(text);
            if (t == typeof(Version))
                return Version.Parse(text);
            if (t == typeof(SecureString))
            {
                var s = new SecureString();
                foreach (var c in text)
                    s.AppendChar(c);
                s.MakeReadOnly();
                return s;
            }
            return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }

        private static Type ResolveType(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName))
                return null;

            var type = Type.GetType(typeName, false);
            if (type != null)
                return type;

            var fullName = typeName.Split(',')[0].Trim();
            var normalized = string.Join(",", typeName.Split(',').Select(s => s.Trim()));
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }

                foreach (var t in types)
                {
                    if (t.FullName == fullName && (typeName.IndexOf(',') < 0 || asm.GetName().Name == typeName.Split(',')[1].Trim()))
                        return t;
                    if (t.GetCustomAttributes<PersistFromAttribute>(false).Any(a => string.Join(",", a.TypeName.Split(',').Select(s => s.Trim())) == normalized))
                        return t;
                }
            }
            return null;
        }
    }
}
