/*
 * Holds one node of an element tree: a name, attribute name-to-value pairs and child nodes of the
 * same type, so nested elements form a tree.
 */
using System.Collections.Generic;

namespace XmlUtilities
{
    public class ElementAttr
    {
        private string _elementName;
        private Dictionary<string, string> _attrValDict;
        private List<ElementAttr> _elementAttrList;

        /// <summary>
        /// Keeps the given dictionary and list themselves, so later changes made through either
        /// reference show up in both places.
        /// </summary>
        public ElementAttr(Dictionary<string, string> attrValDict, List<ElementAttr> elementAttrList)
        {
            _attrValDict = attrValDict;
            _elementAttrList = elementAttrList;
        }

        public ElementAttr()
        {
            _attrValDict = new Dictionary<string, string>();
            _elementAttrList = new List<ElementAttr>();
        }

        public Dictionary<string, string> AttrValDict
        {
            get
            {
                return _attrValDict;
            }           
        }

        public List<ElementAttr> ElementAttrList
        {
            get
            {
                return _elementAttrList;
            }           
        }

        /// <summary>
        /// Null until it is set, because neither constructor assigns it.
        /// </summary>
        public string ElementName
        {
            get
            {
                return _elementName;
            }
            set
            {
                _elementName = value;
            }
        }
    }
}
