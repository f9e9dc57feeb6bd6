/*
 * Copies public properties to and from child XML elements with the same names, skipping any
 * property marked XmlIgnore.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Match3.Meta
{
	public abstract class  XmlSerializableObject
	{
        private IEnumerable<PropertyInfo> NonIgnoredProperties =>
            GetType().GetProperties().Where(p => p.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).Length == 0);

		public virtual void Load(XElement node)
		{
		    foreach (var property in NonIgnoredProperties)
		    {
		        // A property with no matching element keeps its current value.
		        var element = node.Elements().FirstOrDefault(e => e.Name == property.Name);
		        if (element != null)
		        {
		            // Element text is converted with invariant culture, so numbers must use a dot
		            // separator.
		            var value = Convert.ChangeType(element.Value, property.PropertyType, CultureInfo.InvariantCulture);
		            property.SetValue(this, value);
		        }
		    }
		}

		public virtual XElement Save(string name)
		{
		    var root = new XElement(name);
		    foreach (var property in NonIgnoredProperties)
		    {
		        // Each value becomes the content of one element named after its property.
		        root.Add(new XElement(property.Name, property.GetValue(this)));
		    }
		    return root;
		}
	}
}
