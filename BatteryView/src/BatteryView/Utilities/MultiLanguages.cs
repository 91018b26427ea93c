/*
 * Loads an embedded XML resource into a static dictionary that maps a key to its text in two
 * languages, and looks texts up by the current or a given language. Constructing an instance runs
 * the load; until then every lookup falls back to the unknown-string text. A depth-1 element may
 * set the current language through its Language attribute, and each depth-2 element adds one entry
 * whose first attribute is the key. The dictionary and language are static, so every instance and
 * caller share them.
 */
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System;
using System.Reflection;


namespace BatteryView.Utilities
{
    /// <summary>
    /// 多语言支持类，用于支持程序多语言支持
    /// </summary>
    public class MultiLanguages
    {
        /// <summary>
        /// Texts are indexed by (int)Language, so only enum values 0 and 1 fall inside these
        /// arrays.
        /// </summary>
        private const int LanguageNum = 2;

        private static Language _language = Language.EN;
        /// <summary>
        /// 根据语言类型进行解析
        /// </summary>
        private static Dictionary<string, string[]> _dictMultiLanguage = new Dictionary<string, string[]>();
        /// <summary>
        /// 语言类型属性
        /// </summary>
        public static Language Language
        {
            get{ return MultiLanguages._language; }
            set{ MultiLanguages._language = value; }
        }

        /// <summary>
        /// values[0] is the key and values[1] and values[2] are the texts, so fewer than three
        /// attributes makes Array.Copy throw; a repeated key keeps its first texts.
        /// </summary>
        private static void AddItem(string item, string[] values)
        {
	        string[] langTexts = new string[LanguageNum];
            Array.Copy(values,1,langTexts, 0, LanguageNum);
            if (!_dictMultiLanguage.ContainsKey(item))
            {
                _dictMultiLanguage.Add(item, langTexts);
            }
        }
        public MultiLanguages()
        {
            LoadXmlDoc();
        }

   
        public void LoadXmlDoc()
        {
            using (Stream resourceStream = this.GetType().Assembly.GetManifestResourceStream("BatteryView.Multilanguage.xml"))
            using (XmlTextReader xr = new XmlTextReader(resourceStream))
            while (xr.Read())
            {
                int depth = xr.Depth;
                XmlNodeType nodeType = xr.NodeType;
                switch (depth)
                {              
                    case 0:
                        break;
                    case 1:
                        if(nodeType == XmlNodeType.Element)
                        {
                            xr.MoveToContent();
                            // Enum.Parse is case-sensitive here and throws on a name the Language
                            // enum lacks.
                            if(xr.MoveToAttribute("Language"))
                            {
                                string tempStr = xr.Value;
                                _language = (Language)Enum.Parse(typeof(Language), tempStr);
                            }
                        }
                        break;
                    case 2:
                        if (nodeType == XmlNodeType.Element)
                        {
                            xr.MoveToContent();
                            string nodename = xr.Value;
                            int count = xr.AttributeCount;
                            string[] attributeStrs = new string[count];
                            for (int i = 0; i < count; i++)
                            {
                                // Attributes are read in document order, so the key must be the
                                // element's first attribute.
                                xr.MoveToAttribute(i);
                                attributeStrs[i] = xr.Value;
                            }
                            AddItem(attributeStrs[0], attributeStrs);                            
                        }
                        break;
                }
               
            }
        }

        #region 获取语言字符串
        public static string GetItemName(Language language, string str)
        {
            if (string.IsNullOrEmpty(str)) return "input string is Null";
            string[] langTexts = { "Unknown input string", "未知字符串" };
            // TryGetValue overwrites langTexts, with null on a miss, which is why the miss branch
            // uses its own array.
            if (_dictMultiLanguage.TryGetValue(str, out langTexts))
                return langTexts[(int)language];
            else
            {
                string[] unknownTexts = { "Unknown input string",
                        "未知字符串" };
                // A missing key is echoed after the label: with the first label and key Start this
                // gives "Unknown input string:Start".
                return unknownTexts[(int)language] + ":" + str;
            }
        }
        public static string GetItemName(string str)
        {
            if (string.IsNullOrEmpty(str)) return "input string is Null";
            string[] langTexts = { "Unknown input string", "未知字符串" };
            if (_dictMultiLanguage.TryGetValue(str, out langTexts))
                return langTexts[(int)_language];
            else
            {
                string[] unknownTexts = {"Unknown input string",
                                 "未知字符串" };
                return unknownTexts[(int)_language] + ":" + str;
            }
        }
        #endregion
    }
}
