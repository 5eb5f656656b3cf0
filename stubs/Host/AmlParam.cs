// Host stand-in: a task step's parameters. A step is one AML element, such as
// <AMSHAREPOINT ACTIVITY="get_lists" SESSION="SP1" RESULTDATASET="lists" />; its attributes are the
// parameters, and [SerializableClass] objects are kept as child elements.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AutoMate.Core.Utilities;

namespace AutoMate.Plugins
{
    public class AmlParam
    {
        public AmlParam(XElement element)
        {
            Element = element ?? throw new ArgumentNullException(nameof(element));
        }

        public AmlParam(string tag) : this(new XElement(tag.ToUpperInvariant()))
        {
        }

        public XElement Element { get; }

        public static AmlParam Parse(string aml) => new AmlParam(XElement.Parse(aml));

        public override string ToString() => Element.ToString(SaveOptions.DisableFormatting);

        private XAttribute Find(string name) =>
            Element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));

        public bool Has(string name) => Find(name) != null;

        public string GetString(string name) => Find(name)?.Value;

        public string GetString(string name, string defaultValue) => Find(name)?.Value ?? defaultValue;

        public bool GetBoolean(string name) => GetBoolean(name, false);

        public bool GetBoolean(string name, bool defaultValue)
        {
            var value = GetString(name);
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;
            switch (value.Trim().ToLowerInvariant())
            {
                case "true": case "yes": case "1": case "on": return true;
                case "false": case "no": case "0": case "off": return false;
                default: return defaultValue;
            }
        }

        /// <summary>
        /// Reads an enum by its EnumMarkup parameter text or its member name. An unknown text
        /// throws when <paramref name="strict"/> is set and gives the default otherwise.
        /// </summary>
        public T GetEnum<T>(string name, T defaultValue, bool strict = true) where T : struct, Enum
        {
            var value = GetString(name);
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;
            if (EnumParameters.TryParse(typeof(T), value, out var result)) return (T)result;
            if (strict) throw new FormatException(string.Format("'{0}' is not a valid value for {1}.", value, name));
            return defaultValue;
        }

        /// <summary>Sets a parameter; a null value removes it.</summary>
        public void Set(string name, string value)
        {
            var attribute = Find(name);
            if (value == null)
            {
                attribute?.Remove();
                return;
            }
            if (attribute != null) attribute.Value = value;
            else Element.SetAttributeValue(name, value);
        }

        public void Set(string name, bool value) => Set(name, value ? "true" : "false");

        /// <summary>Sets a flag, leaving it out when it has its default value.</summary>
        public void Set(string name, bool value, bool defaultValue)
        {
            if (value == defaultValue) Set(name, (string)null);
            else Set(name, value);
        }

        public void Set(string name, int value) => Set(name, value.ToString(CultureInfo.InvariantCulture));

        public void Set(string name, Enum value) => Set(name, EnumParameters.ToParameter(value));

        public IEnumerable<T> GetObjects<T>() where T : new()
        {
            var type = typeof(T);
            foreach (var child in Element.Elements().Where(e => e.Name.LocalName == type.Name))
            {
                var item = new T();
                foreach (var property in SerializableProperties(type))
                {
                    var attribute = child.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, property.Name, StringComparison.OrdinalIgnoreCase));
                    if (attribute == null) continue;
                    var converter = TypeDescriptor.GetConverter(property.PropertyType);
                    property.SetValue(item, converter.ConvertFromInvariantString(attribute.Value));
                }
                yield return item;
            }
        }

        public void AddObjects(IEnumerable<object> items)
        {
            foreach (var item in items)
            {
                var element = new XElement(item.GetType().Name);
                foreach (var property in SerializableProperties(item.GetType()))
                {
                    var value = property.GetValue(item);
                    if (value != null)
                        element.SetAttributeValue(property.Name, TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value));
                }
                Element.Add(element);
            }
        }

        public void RemoveObjects()
        {
            Element.Elements().Remove();
        }

        public void RemoveObjects(Type type)
        {
            Element.Elements().Where(e => e.Name.LocalName == type.Name).Remove();
        }

        private static IEnumerable<PropertyInfo> SerializableProperties(Type type) =>
            type.GetProperties().Where(p => p.IsDefined(typeof(SerializablePropertyAttribute), true));
    }
}
