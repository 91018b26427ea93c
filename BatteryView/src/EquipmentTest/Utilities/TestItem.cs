/*
 * Groups the SubTestItem steps of one test under a multi-language name and description, keeping
 * the steps as the list's own elements. The constructor splits '#'-separated texts into one entry
 * per language. TestItemName and Description pick the entry for the current
 * MultiLanguages.Language on each read. AddSubTestItem links a step back to this item, and Copy
 * rebuilds the item with fresh steps made from their basic values.
 */
using BatteryView.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EquipmentTest.Utilities
{
    public class TestItem : List<SubTestItem>
    {
        // 测试项必须要有一个用来判断是否通过的subitem
        private string[] _possibleTestItemNames;
        private string[] _possibleDescriptions;
        /// <summary>
        /// Both texts must yield at least one non-empty '#' piece per Language value, or the
        /// constructor throws. For example, with two values, "Name#" has one piece and throws.
        /// </summary>
        public TestItem(string testItemName, string description)

        {
            char[] splitstr = new char[] { '#' };
            string[] possibleItems = testItemName.Split(splitstr, StringSplitOptions.RemoveEmptyEntries);
            int maxLan = Enum.GetValues(typeof(Language)).Length;
            if (possibleItems.Count() < maxLan)
            {
                throw new Exception("possible label text count is less than multi-language count");
            }
            _possibleTestItemNames = possibleItems;

            string[] possibleDescription = description.Split(splitstr, StringSplitOptions.RemoveEmptyEntries);
            if (possibleDescription.Count() < maxLan)
            {
                throw new Exception("possible label text count is less than multi-language count");
            }
            _possibleDescriptions = possibleDescription;
        }

        public object Arg { get; set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// Leaves both text arrays null. The setters must be used before TestItemName, Description
        /// or AddSubTestItem are used, or those throw.
        /// </summary>
        public TestItem()
        {

        }

        /// <summary>
        /// Stamps the first-language name at index 0 whatever language is active, then sets Parent
        /// and appends the step.
        /// </summary>
        public void AddSubTestItem(SubTestItem item)
        {
            item.ParentItemName = this._possibleTestItemNames[0];
            item.Parent = this;
            base.Add(item);
        }

        public string[] PossibleTestItemNames
        {
            set
            {
                _possibleTestItemNames = value;
            }
        }

        public string[] PossibleDescriptions
        {
            set { _possibleDescriptions = value; }
        }

        public string TestItemName { get { return _possibleTestItemNames[(int)MultiLanguages.Language]; } }
        public string Description { get { return _possibleDescriptions[(int)MultiLanguages.Language]; } }
        public int Index { get; set; }
        public bool Result { get; set; }
        public SubTestItem SubTestItem { get; set; }

        /// <summary>
        /// Sums nTime of every step on each read, so an empty item gives 0. TotalTime is a separate
        /// stored value that this does not update.
        /// </summary>
        public int GetTotalTime
        {
            get
            {
                int nTotalTime = 0;
                foreach (SubTestItem item in this)
                {
                    nTotalTime += item.nTime;
                }
                return nTotalTime;
            }
        }

        public int TotalTime { get; set; }

        /// <summary>
        /// The name and description arrays are shared with the original, not copied. Steps are
        /// rebuilt from PassType, time, command, command flag and prompts only, so patterns and
        /// ParamFrom are not carried. Result, TotalTime and SubTestItem keep their defaults.
        /// </summary>
        public TestItem Copy()
        {
            TestItem newItem = new TestItem();
            newItem.PossibleTestItemNames = _possibleTestItemNames;
            newItem.Arg = Arg;
            newItem.DeviceName = DeviceName;
            newItem.PossibleDescriptions = _possibleDescriptions;
            newItem.Index = Index;

            for (int i = 0; i < Count; i++)
            {
                SubTestItem st = new SubTestItem(this[i].PassType, this[i].nTime, this[i].StrCommand, this[i].WithCmdVal, this[i].Pre_Prompt, this[i].Post_Prompt);
                st.Parent = newItem;
                // Unlike AddSubTestItem, this stamps the name in the current language, and Add
                // skips AddSubTestItem.
                st.ParentItemName = newItem.TestItemName;
                newItem.Add(st);
            }
            return newItem;
        }
    }
}
