/*
 * Converts a string-to-string variable dictionary to and from persistence XML, one Variable
 * element per entry, with the key in a Name attribute and the value as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Inedo.Serialization;

namespace Privobex.Otter.Jobs
{
    internal sealed class VariablesSerializer : ICustomPersistentSerializer
    {
        object ICustomPersistentSerializer.Deserialize(XElement element)
        {
            var result = new Dictionary<string, string>();
            foreach (var v in element.Elements())
                result.Add(v.Attribute("Name").Value, v.Value);
            return result;
        }
        object ICustomPersistentSerializer.Serialize(object instance)
        {
            return ((Dictionary<string, string>)instance).Select(kvp =>
            {
                var el = new XElement("Variable");
                el.SetAttributeValue("Name", kvp.Key);
                el.SetValue(kvp.Value);
                return el;
            });
        }
    }
}
