/*
 * Reads and writes key/value entries in a .NET-style XML configuration document held in memory as
 * an XmlDocument. It handles two kinds of entries: appSettings entries keyed by key with a value
 * attribute, and connectionStrings entries keyed by name with a connectionString attribute. The
 * getters select the first matching add element and return null when the element or its value
 * attribute is missing. All setters go through SetValue, which updates the first match or appends
 * a new element, creating missing ancestors through EnsureNode. Keys pass through ToXPathLiteral
 * before they go into an XPath predicate, so quotes in a key cannot break the query.
 */
using System;
using System.Linq;
using System.Xml;

namespace Brisalia.Commons.Config
{
    public static class AppConfigExtensions
    {
        public static void SetAppSettings(this XmlDocument doc, string key, string value)
        {
            SetValue(doc, "/configuration/appSettings", "add", "key", "value", key, value);
        }

        /// <summary>
        /// The connection name defaults to DBConnectionString, the same default as
        /// GetConnectionString, so the two round-trip without naming it.
        /// </summary>
        public static void SetConnectionString(this XmlDocument doc, string connectionString, string name = "DBConnectionString")
        {
            SetValue(doc, "/configuration/connectionStrings", "add", "name", "connectionString", name, connectionString);
        }

        public static string GetAppSettings(this XmlDocument doc, string key)
        {
            string value = null;
            // XPath equality is exact, so the key lookup is case-sensitive; with duplicate keys
            // only the first in document order is read.
            var node = doc.SelectSingleNode("/configuration/appSettings/add[@key=" + ToXPathLiteral(key) + "]");
            if (node != null)
            {
                var attribute = node.Attributes["value"];
                if (attribute != null)
                {
                    value = attribute.Value;
                }
            }
            return value;
        }

        public static string GetConnectionString(this XmlDocument doc, string name = "DBConnectionString")
        {
            string value = null;
            var node = doc.SelectSingleNode("/configuration/connectionStrings/add[@name=" + ToXPathLiteral(name) + "]");
            if (node != null)
            {
                var attribute = node.Attributes["connectionString"];
                if (attribute != null)
                {
                    value = attribute.Value;
                }
            }
            return value;
        }

        public static void SetValue(this XmlDocument doc, string rootPath, string element, string keyAttributeName, string valueAttributeName, string key, string value)
        {
            var node = doc.SelectSingleNode(rootPath+"/"+element+"[@" + keyAttributeName + "=" + ToXPathLiteral(key) + "]");
            if (node != null)
            {
                var attribute = node.Attributes[valueAttributeName];
                if (attribute != null)
                {
                    attribute.Value = value;
                }
                else
                {
                    CreateValueAttribute(doc, valueAttributeName, value, node);
                }
            }
            else
            {
                var xmlElement = doc.CreateElement(element);
                var xmlKeyAttribute = doc.CreateAttribute(keyAttributeName);
                xmlKeyAttribute.Value = key;
                xmlElement.Attributes.Append(xmlKeyAttribute);
                CreateValueAttribute(doc, valueAttributeName, value, xmlElement);
                // The new element is built before its parent is known; EnsureNode then finds or
                // creates that parent so the element can be appended.
                var documentNode = EnsureNode(doc, rootPath);
                documentNode.AppendChild(xmlElement);
            }
        }

        /// <summary>
        /// XPath 1.0 has no escape inside string literals, so the value is wrapped in whichever
        /// quote it lacks. A value containing both kinds is split at each apostrophe and rejoined
        /// with concat: a'b"c becomes concat('a',"'",'b"c'). Null is matched as the empty literal.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value == null) return "''";
            if (!value.Contains("'")) return "'" + value + "'";
            if (!value.Contains("\"")) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        private static void CreateValueAttribute(XmlDocument doc, string valueAttributeName, string value, XmlNode node)
        {
            var xmlValueAttribute = doc.CreateAttribute(valueAttributeName);
            xmlValueAttribute.Value = value;
            node.Attributes.Append(xmlValueAttribute);
        }

        /// <summary>
        /// Returns the node at path, creating elements from the first missing step down. Splitting
        /// an absolute path on '/' gives an empty first part, which starting at index 1 skips. For
        /// /configuration/appSettings it checks /configuration and then /configuration/appSettings.
        /// Once a step is missing, newPath stays true and every remaining step is created as a
        /// child of the previous one, starting from the document itself when even the root is
        /// absent.
        /// </summary>
        private static XmlNode EnsureNode(XmlDocument doc, string path)
        {
            var node = doc.SelectSingleNode(path);
            if (node == null)
            {
                var pathParts = path.Split('/');
                node = doc;
                var newPath = false;
                for (int i = 1; i < pathParts.Length; i++)
                {
                    if (!newPath)
                    {
                        var ensurePath = string.Join("/", pathParts.Take(i + 1));
                        var ensurePathNode = doc.SelectSingleNode(ensurePath);
                        if (ensurePathNode != null)
                        {
                            node = ensurePathNode;
                        }
                        else
                        {
                            newPath = true;
                        }
                    }
                    if (newPath)
                    {
                        var xmlElement = doc.CreateElement(pathParts[i]);
                        // XmlDocument accepts only one document element, so a path whose first
                        // step differs from an existing root element fails here.
                        node.AppendChild(xmlElement);
                        node = xmlElement;
                    }
                }
            }
            if (node == null)
            {
                throw new NullReferenceException("unable to ensure nodes for path=" + path);
            }
            return node;
        }

        /// <summary>
        /// Removes the debug attribute from system.web/compilation and does nothing when the
        /// element or the attribute is absent.
        /// </summary>
        public static void RemoveWebAppDebugAttribute(this XmlDocument doc)
        {
            var node = doc.SelectSingleNode("/configuration/system.web/compilation");
            if ((node != null) && (node.Attributes["debug"] != null))
            {
                node.Attributes.Remove(node.Attributes["debug"]);
            }
        }
    }
}
