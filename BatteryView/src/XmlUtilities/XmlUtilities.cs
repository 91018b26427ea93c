using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace XmlUtilities
{
    /// <summary>
    /// Reads the configuration files: LoadXmlFile makes a file the current document of the calling
    /// thread, and the Get... methods read that document, so they take no file name.
    /// </summary>
    public static class XmlUtilities
    {
        [ThreadStatic]
        private static XmlDocument _xmlDoc;

        /// <summary>
        /// Loads the file as the current document; throws when it is missing or malformed.
        /// </summary>
        public static void LoadXmlFile(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            _xmlDoc = doc;
        }

        /// <summary>
        /// Attributes of the first element named nodeName; the dictionary is left as it is when there is none.
        /// </summary>
        public static void GetNodesAttrInfos(string nodeName, ref Dictionary<string, string> attrDict)
        {
            XmlElement node = FindFirst(nodeName);
            if (node == null)
            {
                return;
            }
            if (attrDict == null)
            {
                attrDict = new Dictionary<string, string>();
            }
            foreach (XmlAttribute attr in node.Attributes)
            {
                attrDict[attr.Name] = attr.Value;
            }
        }

        /// <summary>
        /// Adds one attribute dictionary per child element of the first element named nodeName, in document order.
        /// </summary>
        public static void GetNodesAttrInfos(string nodeName, string childName, ref List<Dictionary<string, string>> attrDictList)
        {
            XmlElement node = FindFirst(nodeName);
            if (node == null)
            {
                return;
            }
            if (attrDictList == null)
            {
                attrDictList = new List<Dictionary<string, string>>();
            }
            foreach (XmlElement child in node.ChildNodes.OfType<XmlElement>())
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                foreach (XmlAttribute attr in child.Attributes)
                {
                    dict[attr.Name] = attr.Value;
                }
                attrDictList.Add(dict);
            }
        }

        /// <summary>
        /// Every element on the path from the root (e.g. "Config/Indicator"), with its attributes and children.
        /// </summary>
        public static void GetNodesAttrInfos(string nodePath, ref List<ElementAttr> elementAttrList)
        {
            elementAttrList = new List<ElementAttr>();
            foreach (XmlElement node in _xmlDoc.SelectNodes("/" + nodePath).OfType<XmlElement>())
            {
                elementAttrList.Add(ToElementAttr(node));
            }
        }

        /// <summary>
        /// Names of the elements at that depth (1 = the root's children), in document order, each once.
        /// </summary>
        public static void GetElementNodesName(int depth, ref List<string> nodeNames)
        {
            if (nodeNames == null)
            {
                nodeNames = new List<string>();
            }
            IEnumerable<XmlElement> level = new XmlElement[] { _xmlDoc.DocumentElement };
            for (int i = 0; i < depth; i++)
            {
                level = level.SelectMany(e => e.ChildNodes.OfType<XmlElement>()).ToList();
            }
            foreach (XmlElement e in level)
            {
                if (!nodeNames.Contains(e.Name))
                {
                    nodeNames.Add(e.Name);
                }
            }
        }

        /// <summary>
        /// True with the attribute's text when the attribute is there; false with an empty string when
        /// it is absent. optional tells whether the attribute may be absent; the caller handles both.
        /// </summary>
        public static bool CheckAttriVal(this Dictionary<string, string> attrDict, string attrName, out string value, bool optional = true)
        {
            if (attrDict != null && attrDict.TryGetValue(attrName, out value) && value != null)
            {
                return true;
            }
            value = string.Empty;
            return false;
        }

        /// <summary>
        /// The attribute parsed as T when it is there, else defaultValue.
        /// </summary>
        public static bool CheckAttriVal<T>(this Dictionary<string, string> attrDict, string attrName, out T value, T defaultValue, bool optional)
        {
            string text;
            if (CheckAttriVal(attrDict, attrName, out text, optional))
            {
                value = text.Parse<T>(defaultValue);
                return true;
            }
            value = defaultValue;
            return false;
        }

        private static XmlElement FindFirst(string nodeName)
        {
            if (_xmlDoc.DocumentElement.Name == nodeName)
            {
                return _xmlDoc.DocumentElement;
            }
            return _xmlDoc.DocumentElement.GetElementsByTagName(nodeName).OfType<XmlElement>().FirstOrDefault();
        }

        private static ElementAttr ToElementAttr(XmlElement node)
        {
            ElementAttr ea = new ElementAttr() { ElementName = node.Name };
            foreach (XmlAttribute attr in node.Attributes)
            {
                ea.AttrValDict[attr.Name] = attr.Value;
            }
            foreach (XmlElement child in node.ChildNodes.OfType<XmlElement>())
            {
                ea.ElementAttrList.Add(ToElementAttr(child));
            }
            return ea;
        }
    }
}
