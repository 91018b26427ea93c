/*
 * A list of DataFieldInfo items loaded from the Item children of the Pwr node in an XML file, with
 * a Copy that duplicates each item.
 */
using System.Collections.Generic;

namespace BatteryView.Utilities
{    
    public class PwrDataInfoCollection : List<DataFieldInfo>
    {
        public PwrDataInfoCollection()
            : base() { }
        
        /// <summary>
        /// Appends to the existing contents without clearing them, so calling it twice duplicates
        /// every item.
        /// </summary>
        public void InitializePwrDataInfo(string xmlFilePath)
        {
            XmlUtilities.XmlUtilities.LoadXmlFile(xmlFilePath);
            List<Dictionary<string, string>> listItemAttrs = new List<Dictionary<string, string>>();
            XmlUtilities.XmlUtilities.GetNodesAttrInfos("Pwr", "Item", ref listItemAttrs);
            foreach (Dictionary<string, string> dict in listItemAttrs)
            {
                DataFieldInfo field = new DataFieldInfo(dict);
                this.Add(field); 
            }
        }

        /// <summary>
        /// Builds a new collection holding each item's Copy() in the same order, so adding to or
        /// removing from either list leaves the other list unchanged.
        /// </summary>
        public PwrDataInfoCollection Copy()
        {
            PwrDataInfoCollection pwrDatCollection = new PwrDataInfoCollection();
            for (int i = 0; i < this.Count; i++)
            {
                pwrDatCollection.Add(this[i].Copy());
            }
            return pwrDatCollection ;
        }
    }
}
