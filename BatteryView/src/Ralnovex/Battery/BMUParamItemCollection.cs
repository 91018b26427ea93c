/*
 * Holds one category of BMU parameters in configuration order, with that category's refresh,
 * default and save command templates. The templates come from the attribute-dictionary constructor
 * and the parameters from InitialBmuParamCollection. GetCommand adds a unit address to the chosen
 * template. Copy duplicates the templates, the category and every parameter through the
 * parameter's own Copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XmlUtilities;

namespace Ralnovex.Battery
{
    /// <summary>
    /// 参数的集合，如BMC参数
    /// </summary>
    public class BMUParamItemCollection : List<BMUParamterItem>
    {
        public string Category => _category;

        private string _category;
        /// <summary>
        /// Empty defaults make GetCommand return an empty string for any template the configuration
        /// omits.
        /// </summary>
        private string _command = string.Empty;
        private string _defaultCommand = string.Empty;
        private string _saveCommand = string.Empty;
        


        /// <summary>
        /// Several-word templates get the address inserted after the first word even for address 1,
        /// so "show cfg" with addr 2 becomes "show 2 cfg". A single word stays bare for address 1
        /// and gets the address appended otherwise, so "cfg" with addr 2 becomes "cfg 2". Unknown
        /// types and blank templates give an empty string.
        /// </summary>
        public string GetCommand(int addr, SetCommandType cmdtype)
        {
            string cmd = string.Empty;
            string batcmd = string.Empty;

            switch (cmdtype)
            {
                case SetCommandType.Refresh:
                    batcmd = _command;
                    break;
                case SetCommandType.Default:
                    batcmd = _defaultCommand;
                    break;
                case SetCommandType.Save:
                    batcmd = _saveCommand;
                    break;
                default:
                    batcmd = String.Empty;
                    break;
            }

            // Trimmed first so that the first space found below lies between words.
            batcmd = batcmd.Trim();
            char[] splitChar = { ' ' };
            if (!String.IsNullOrEmpty(batcmd))
            {

                string[] strArgs = batcmd.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                if (strArgs != null)
                {
                    if (strArgs.Count() > 1)
                    {
                        int iFirstSpi = batcmd.IndexOf(' ', 0);
                        if (iFirstSpi != -1)
                        {
                            //分割符号的下一个地址做为BMC差异化依据
                            batcmd = batcmd.Insert(iFirstSpi + 1, addr.ToString() + " ");
                            return batcmd;
                        }
                        else
                            return batcmd;
                    }
                    else
                    {
                        if (addr == 1)
                        {
                            return batcmd;
                        }
                        else
                        {
                            return batcmd + " " + addr.ToString();
                        }
                    }
                }
                else
                    return String.Empty;
            }
            else
                return String.Empty;
        }


        public BMUParamItemCollection()
        { }

        public BMUParamItemCollection(Dictionary<string, string> attrDict)
        {
            string strvalue = string.Empty;
            if (attrDict.CheckAttriVal("Command", out strvalue))
                _command = strvalue;
            if (attrDict.CheckAttriVal("DefaultCommand", out strvalue))
                _defaultCommand = strvalue;
            if (attrDict.CheckAttriVal("SaveCommand", out strvalue))
                _saveCommand = strvalue;
        }

        /// <summary>
        /// Sets the category from paramCategory, then appends one parameter per dictionary in list
        /// order, after any items already present.
        /// </summary>
        public void InitialBmuParamCollection(string paramCategory, string command, List<Dictionary<string, string>> paramAttrDictList)
        {
            _category = paramCategory;
            for (int i = 0; i < paramAttrDictList.Count; ++i)
            {
                // The parameter constructor throws on bad attributes such as an unparsable
                // Accuracy, leaving the items added before it in this list.
                BMUParamterItem item = new BMUParamterItem(paramAttrDictList[i]);
                this.Add(item);
            }
        }

        /// <summary>
        /// 按照ParamItem的顺序进行深拷贝
        /// </summary>
        /// <returns>拷贝后的集合</returns>
        public BMUParamItemCollection Copy()
        {
            BMUParamItemCollection collection = new BMUParamItemCollection();
            collection._command = _command;
            collection._defaultCommand = _defaultCommand;
            collection._saveCommand = _saveCommand;
            collection._category = _category;
            collection.Clear();
            // 复制参数列
            for (int i = 0; i < this.Count; ++i)
            {
                collection.Add(this[i].Copy());
            }

            return collection;
        }

    }
}
