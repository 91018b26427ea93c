using System.Collections.Generic;

namespace BatteryView.Utilities
{    
    public class PwrDataInfoCollection : List<DataFieldInfo>
    {
        public PwrDataInfoCollection()
            : base() { }
        
        public void InitializePwrDataInfo(string xmlFilePath)
        {
            XmlUtilities.XmlUtilities.LoadXmlFile(xmlFilePath);
            List<Dictionary<string, string>> el = new List<Dictionary<string, string>>();
            XmlUtilities.XmlUtilities.GetNodesAttrInfos("Pwr", "Item", ref el);
            foreach (Dictionary<string, string> dict in el)
            {
                DataFieldInfo field = new DataFieldInfo(dict);
                this.Add(field); 
            }
        }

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
