/*
 * Sets the value attribute of the first appSettings add element whose key matches. If no element
 * matches, or the matching element has no value attribute, it throws ArgumentException and leaves
 * the document unchanged.
 */
using System;
using System.Xml;

namespace Brisalia.Commons.Web
{
    public static class WebConfigPatcher
    {

        public static void SetConfigurationProperty(this XmlDocument doc, string key, string value)
        {
            XmlNode node = null;
            foreach (XmlElement add in doc.SelectNodes("/configuration/appSettings/add"))
            {
                if (add.HasAttribute("key") && add.GetAttribute("key") == key)
                {
                    node = add.GetAttributeNode("value");
                    // GetAttributeNode returns null when the element has no value attribute, and
                    // that also leads to the exception below.
                    break;
                }
            }
            if (node != null)
            {
                node.Value = value;
                return;
            }
            throw new ArgumentException("unable to find \"/configuration/appSettings/add[@key='" + key + "']/@value\" node in xml document");
        }
    }
}
