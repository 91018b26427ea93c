/*
 * Parses the text buffer returned by a set of battery units into per-unit field values and raises
 * online and offline events when a unit's address appears or disappears between scans. MaxUnit
 * must be set first, because its setter sizes the address arrays, the unit array and the shared
 * PwrCellInfo result arrays, and creates one BatManageUnit per slot. RegoutPwrsData finds the scan
 * region between two flags and splits it into one regex match per unit. It then fills each
 * configured DataFieldInfo in order and stores the collected lists under slot address-1. It also
 * sums current and averages voltage, then diffs this scan's addresses against the previous scan's.
 * BatteryEventArgs carries each raised event, and DeviceInfo is a plain holder of descriptive
 * device strings.
 */
using System;
using System.Text.RegularExpressions;
using BatteryView.Utilities;
using System.Collections.Generic;
using System.Linq;
namespace Ralnovex.Battery
{
    //argument passed by event when battery is unconnected or comm error
    public class BatteryEventArgs : EventArgs
    {
        public EventSource EventSource;
        public  int Level;
        public string ModuleIndex;
        public string strEventName;
        public string EventDescrib;
        public DateTime dt;
        /// <summary>
        /// Records the creation moment in local time through DateTime.Now, so dt is when the event
        /// object was built, not when the data was read; RegoutPwrsData passes level 0 for both
        /// online and offline events.
        /// </summary>
        public BatteryEventArgs(int level, EventSource eSource, string ModuleIndex, string eventName, string eDescrib)
        {
            this.Level = level;
            this.ModuleIndex = ModuleIndex;
            this.EventSource = eSource;
            this.strEventName = eventName;
            this.EventDescrib = eDescrib;
            this.dt = DateTime.Now;
        }
    }
    public class BatManageSystem : IBms
    {
        public EquipmentTest.Utilities.TestItem TestItem { get; set; }

        public string CoulInputValFromCoulMosFailDlg { get; set; }
        public string SetCoulSetRltForDlg { get; set; }
        public string SetMosCtlRltForDlg { get; set; }

        public bool ScanEnable { get; set; }

        /// <summary>
        /// Sizes _isLogin in the constructor regardless of MaxUnit, so IsLogin always has 20
        /// entries even if more or fewer units are managed.
        /// </summary>
        const int MaxPossiableAddr=20;
        private bool[] _isLogin;
        /// <summary>
        /// Returns the internal array itself, so a caller writing an element changes this object's
        /// state.
        /// </summary>
        public bool[] IsLogin
        {
            get
            {
                return _isLogin;
            }
        }

        private int _nMaxUnit;//the maximun of bms units the system can management


        private VersionID _versionid;//version number

        private bool _bGroupSet = false;//still no use
        private bool _bParallel = false;//still no use
        private int _nDeviceIndex;//the device address
        private string _strCmdValue;

        public bool Rs485SetPass { get; set; }//rs485 setting successfull
        public string Rs485Rate { get; set; }//set rs485 communication

        public int NewOnLineDeviceIndex { get; set; }//when we find a new online device, we mark its device index
        private int _currSettingDeviceIndex;//the device index that we are to set


        public string strCommand;//scan command

        public int CommRate = 0;//newrate

        public bool CancelReconnect = false;//whether cancel reconnect after connection error occurs


        //save addresses given by master controller
        public void ResetPwrIndex()
        {
            arrPwrsIndex = new object[_nMaxUnit];
            arrPrePwrsIndex = new object[_nMaxUnit];
        }
        public int MaxUnit//the number of units that the management system can manage
        {
            get
            {
                return this._nMaxUnit;
            }
            set
            {
                // Setting this discards all earlier scan results and units; slot i in every array
                // below stands for address i+1.
                this._nMaxUnit = value;//max number of units

                arrPwrsIndex = new object[_nMaxUnit];//power address index
                arrPrePwrsIndex = new object[_nMaxUnit];
                _bmus = new BatManageUnit[_nMaxUnit];//batery management units
                PwrCellInfo.ArrPwrsScannedData = new object[_nMaxUnit];
                PwrCellInfo.ArrPwrsDisplayData = new object[_nMaxUnit];
                PwrCellInfo.ArrPwrsConfigedData = new object[_nMaxUnit];
                PwrCellInfo.PwrsVolt = new double[_nMaxUnit];
                PwrCellInfo.PwrsCurr = new double[_nMaxUnit];

                for (int i = 0; i < this._nMaxUnit; i++)
                {
                    // Each unit's DeviceIndex is the zero-based slot, one less than the address
                    // parsed from the buffer, e.g. address 3 maps to the unit with DeviceIndex 2.
                    _bmus[i] = new BatManageUnit();
                    //init similar properties 
                    _bmus[i].DeviceIndex = i;
                    this._bmus[i].BMS = this;
                }
                // With MaxUnit 0, _bmus has no element 0 and this line throws
                // IndexOutOfRangeException.
                _currScanningBmu = _bmus[0];
            }
        }

        //Console Port
        public string SerialPortName { get; set; }

        //bms scaning  index
        int _scanIndex=0;
        /// <summary>
        /// After a reset the next successful region extraction in RegoutPwrsData stamps scan index
        /// 1.
        /// </summary>
        public void ReSetScanIndex()
        {
            _scanIndex = 0;
        }
        public int ScanIndex
        {
            get
             {  
                 return _scanIndex;
             }
        }

        //battery management event
        public event EventHandler<BatteryEventArgs> RaiseBatteryEvent;//when battery comms error or connetion lost save something
        //trigger event
        protected virtual void OnRaiseBatteryEvent(BatteryEventArgs e)
        {
            // The handler is copied to a local first so that an unsubscribe between the null check
            // and the call cannot leave a null delegate being invoked; handlers run synchronously
            // on the calling thread.
            EventHandler<BatteryEventArgs> rBatteryEvent = RaiseBatteryEvent;

            if (rBatteryEvent != null)
            {
                rBatteryEvent(this, e);
            }
        }
        public ConnectState ConnectState = ConnectState.ConsoleDisconnected;//default console is disconnected


        /// <summary>
        /// Replaced by the unit in slot 0 whenever MaxUnit is set.
        /// </summary>
        private BatManageUnit _currScanningBmu = new BatManageUnit();//the bmu currently scan
        //init with data
        public BatManageSystem()
        {
            _isLogin = new bool[MaxPossiableAddr];
            _currScanningBmu.BMS = this;
        }

        //obtain pwr buffer and regstr the pwrs
        public void RegoutPwrsData(string strInfo)
        {
            string strLookedUpInfo = "";
            // The region runs from the start flag up to, but not including, the end flag; e.g.
            // start at 5 and end at 40 give 35 characters from index 5, with trailing whitespace
            // then trimmed.
            int nStartIndex = strInfo.IndexOf(PwrCellInfo.RealPwrsRegStartFlag);
            int nEndIndex = strInfo.IndexOf(PwrCellInfo.RegEndFlag);
            int nDelt = nEndIndex - nStartIndex;
            // A distance that isn't positive, such as an end flag found before the start flag,
            // ends the call with an exception before any state is touched.
            if (nDelt > 0)
            {
                strInfo = strInfo.Substring(nStartIndex, nEndIndex - nStartIndex);
                strInfo = strInfo.TrimEnd();
            }
            else
            {
                throw new System.Exception("fail to get pwr command content");//cannot find your pwr scan command content
            }
            //decode the buffer
            Regex rgx = new Regex(PwrCellInfo.PwrsRgxString);
            // Each match is the whole text of one unit; the fields inside it are parsed separately
            // below.
            MatchCollection pwrDatas = rgx.Matches(strInfo);//strInfo is the buffer
            PwrCellInfo.ResetPwrsDataArr();//
            // Incremented before the match count is checked, so a buffer whose units don't match
            // still uses up a scan index.
            this._scanIndex++;
            int pwrAddr = -1;
            PwrCellInfo.TotalCurr = 0;
            PwrCellInfo.AvgVolt = 0;
            double totalVlot = 0;
            // A new all-null array means any address not found in this scan stays null, which the
            // event loop at the end reads as the unit going offline.
            arrPwrsIndex = new object[this._nMaxUnit];
            if (pwrDatas.Count > 0)//read several pwr units
            {
                #region prepare data
                for (int i = 0; i < pwrDatas.Count; i++)
                {
                    int configedPwrItemsCount = PwrCellInfo.ListConfigedPwrDataFieldInfo.Count;
                    List<object> listScanedData = new List<object>();
                    List<object> listDisplayData = new List<object>();
                    List<object> listConfigedData = new List<object>();
                    // Fields are searched in configured order, each starting where the previous
                    // match ended; e.g. an address matched at index 3 with length 2 makes the next
                    // field's search start at 5, so the configuration order must follow the buffer
                    // order.
                    int nRgxMatchIndex = 0;//ensure the position
                    string strPwrData = pwrDatas[i].Value;//retrieve different unit datas
                    string strTmpVal = string.Empty;
                    pwrAddr = -1;//no address read for this unit yet

                    for (int j = 0; j < configedPwrItemsCount; j++)//read all units
                    {
                        // The same DataFieldInfo objects are reused for every unit, so a field
                        // that isn't parsed for this unit keeps the Value written for the previous
                        // unit.
                        DataFieldInfo dataField = PwrCellInfo.ListConfigedPwrDataFieldInfo[j];

                        // Runs only once per call, for the first unit, and only when the first
                        // configured field is one of these two types.
                        if (i == 0 && j == 0)//may be just for chageing, no need to worry 
                        {
                            if (dataField.DataFieldType == DataType.ADVCHGCURR)
                            {
                                dataField.Value = PwrCellInfo.Get_PwrFieldVal(DataType.ADVCHGCURR.ToString());
                            }
                            if (dataField.DataFieldType == DataType.ADVDISCHGCURR)
                            {
                                dataField.Value = PwrCellInfo.Get_PwrFieldVal(DataType.ADVDISCHGCURR.ToString());
                            }
                        }
                        if (dataField.DataFieldType == DataType.SCANINDEX)
                        {
                            dataField.Value = this._scanIndex;

                        }
                        if (dataField.DataFieldType == DataType.SCANTIME)
                        {
                            // Every unit gets its own timestamp, with a two-digit year and
                            // milliseconds after a colon.
                            dataField.Value = DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff");
                        }
                        //firstly read the address value
                        if (dataField.RegexStr != null) //pwr head info and item infos are configured in configed file
                        {                               //regexstr is the regular format for the pwr  
                            // Fields without PartRgx or not marked IsMatched are not read from the
                            // buffer and keep their existing Value.
                            if (dataField.PartRgx && dataField.IsMatched)//Romarks item scaned or not
                            {
                                Regex rgxItem = new Regex(dataField.RegexStr);//item attribute
                                Match itemMatch = rgxItem.Match(strPwrData, nRgxMatchIndex);//strpwrdata is the content data of one unit(one unit buffers to match the regexstr one item)
                                if (itemMatch.Success)
                                {
                                    nRgxMatchIndex = itemMatch.Index + itemMatch.Length;
                                    if (dataField.Type == typeof(double) || dataField.Type == typeof(int))
                                    {
                                        double numVal = 0;
                                        double accuracy = dataField.Accuracy;

                                        // Numeric values are stored as double even for int fields;
                                        // with accuracy 100 the text "1234" becomes 12.34.
                                        if (double.TryParse(itemMatch.Value, out numVal))
                                        {
                                            if (accuracy != 1)
                                            {
                                                numVal /= accuracy;
                                            }
                                            dataField.Value = numVal;
                                        }
                                        else//if the value read from the buffer equals '-'
                                        {
                                            // "--" is the missing-value marker that the address,
                                            // voltage and current checks below test for.
                                            dataField.Value = "--";
                                        }
                                    }
                                    else
                                    {
                                        dataField.Value = itemMatch.Value;
                                    }
                                    if (dataField.DataFieldType == DataType.ADDRINDEX)
                                    {
                                        // A parsed address is a double; with MaxUnit 8, address 3
                                        // is stored in slot 2, while 0 or 9 is logged and drops
                                        // the unit.
                                        pwrAddr = "--".Equals(dataField.Value) ? -1 : Convert.ToInt32(dataField.Value);//the address of pwrs
                                        if (pwrAddr >= 1 && pwrAddr <= this._nMaxUnit)
                                        {
                                            arrPwrsIndex[pwrAddr - 1] = dataField.Value;
                                        }
                                        else
                                        {
                                            BatteryView.Utilities.AppLogUtilites.LogUtilities.SaveLog(null, null, null, null,"In function RegoutPwrsData, the buffer is:"+strInfo+"\r\n the powerindex is out range");
                                            pwrAddr = -1;//the unit is not stored
                                        }
                                    }
                                    // The address field has to come before VOLT in the
                                    // configuration for the per-unit voltage to be stored, because
                                    // pwrAddr is -1 until it is read; the total includes the
                                    // voltage either way.
                                    if (dataField.DataFieldType == DataType.VOLT && !"--".Equals(dataField.Value))
                                    {
                                        double volt = Convert.ToDouble(dataField.Value);
                                        if (pwrAddr != -1)
                                            PwrCellInfo.PwrsVolt[pwrAddr - 1] = volt;
                                        totalVlot += volt;
                                    }
                                    // The current is added to TotalCurr even for a unit whose
                                    // address is out of range, so the total can include units that
                                    // are not stored.
                                    if (dataField.DataFieldType == DataType.CURR && !"--".Equals(dataField.Value))
                                    {
                                        double curr = Convert.ToDouble(dataField.Value);
                                        if (pwrAddr != -1)
                                            PwrCellInfo.PwrsCurr[pwrAddr - 1] = curr;
                                        PwrCellInfo.TotalCurr += curr;
                                    }
                                }
                                else
                                {
                                    // A field whose regex doesn't match in this unit's text is set
                                    // to "--" rather than keeping the previous unit's value.
                                    dataField.Value = "--";
                                } 
                            }
                        }

                        if (dataField.WillSave)
                        {
                            // Fields that are PartRgx but not IsMatched are left out of the saved
                            // and shown lists, while the configured list below takes every field,
                            // so its positions line up with ListConfigedPwrDataFieldInfo.
                            if (!(dataField.PartRgx && !dataField.IsMatched))//mark as dash not in report
                            {
                                listScanedData.Add(dataField.Value);
                            }
                        }
                        if (dataField.WillShow)
                        {
                            if (!(dataField.PartRgx && !dataField.IsMatched))
                            {
                                listDisplayData.Add(dataField.Value);
                            }
                        }
                        listConfigedData.Add(dataField.Value);
                    }
                    // A dropped unit still counts in the voltage total, the current total and the
                    // average's divisor.
                    if (pwrAddr == -1)//no address in range: the unit is left out
                        continue;
                    PwrCellInfo.ArrPwrsScannedData[pwrAddr - 1] = listScanedData;
                    PwrCellInfo.ArrPwrsDisplayData[pwrAddr - 1] = listDisplayData;
                    PwrCellInfo.ArrPwrsConfigedData[pwrAddr - 1] = listConfigedData;
                }
                // Divides by every matched unit, including dropped ones or ones whose voltage was
                // "--"; e.g. 52.0 and 51.0 average to 51.5, but 52.0 with a missing second voltage
                // gives 26.0.
                PwrCellInfo.AvgVolt = totalVlot / (pwrDatas.Count);
                #endregion}
            }
            else
            {
                // Thrown after the totals are zeroed, the result arrays are reset and the scan
                // index is raised, but before the address diff, so no online or offline events
                // fire and the previous addresses are kept.
                throw new System.Exception("pwr data regular:\r\n" + PwrCellInfo.PwrsRgxString + "\r\n does not match the buffer"
                    +"\r\nPlease configurate file:@\\Configs\\RegoutConfig.xml"
                );//该正则表达式不匹配电池组返回
            }
            //------------发布查找事件
            for (int i = 0; i < this._nMaxUnit; i++)
            {
                object curAddr = arrPwrsIndex[i];
                object preAddr = arrPrePwrsIndex[i];
                // This compares object references; since addresses are boxed doubles, two scans
                // with the same address still differ, but neither branch below fires when both are
                // non-null.
                if (curAddr != preAddr)
                {
                    if (curAddr != null && preAddr == null)
                    {
                        // The event name and the description carry the same text; ModuleIndex is
                        // the parsed address turned to a string.
                        OnRaiseBatteryEvent(new BatteryEventArgs(0, EventSource.OnLine, curAddr.ToString(), "电池组上线", "电池组上线"));
                        _bmus[i].IsOnline = true;
                    }
                    else if (curAddr == null && preAddr != null) 
                    {
                        OnRaiseBatteryEvent(new BatteryEventArgs(0, EventSource.OffLine, preAddr.ToString(), "电池组下线", "电池组下线"));
                        _bmus[i].IsOnline=false;
                    }
                }
                // Copying after the comparison makes this scan the baseline for the next call.
                arrPrePwrsIndex[i] = arrPwrsIndex[i];
            }

        }

        public BatManageUnit CurrScaningBmu
        {
            get
            {
                return _currScanningBmu;
            }
            set
            {
                _currScanningBmu = value;
            }
        }

        public int LastDwellDevice { get; set; }

        /// <summary>
        /// Slot i holds the unit for address i+1; created by the MaxUnit setter, null before it is
        /// set.
        /// </summary>
        private BatManageUnit[] _bmus;
        //bms groups
        public BatManageUnit[] Bmus
        {
            get
            {
                return _bmus;
            }
        }

        public int DeviceIndex
        {
            get { return _nDeviceIndex; }
            set {
                _nDeviceIndex = value;
            }
        }
        public bool Parallel
        {
            get { return _bParallel; }
            set { _bParallel = value;
            int i = 0;
            while (i < this._nMaxUnit)
            {
                i++;
            }
            }
        }

        public bool RealParallel { get; set; }

        public int CurrSettingDeviceIndex
        {
            get { return _currSettingDeviceIndex; }
            set
            {
                _currSettingDeviceIndex = value;
            }
        }
        /// <summary>
        /// This scan's parsed address values by slot, with null meaning the address was not found.
        /// </summary>
        private object[] arrPwrsIndex;
        /// <summary>
        /// The previous scan's address values, compared slot by slot with arrPwrsIndex to decide
        /// online and offline events.
        /// </summary>
        private object[] arrPrePwrsIndex;
        public void DoNothing() //just for perfomance improve
        {   
        }
    }

    /// <summary>
    /// Holds descriptive strings read for one device; nCellNumber is the only numeric count, and
    /// the current limits are kept as text.
    /// </summary>
    public class DeviceInfo
    {
        public string strModuleProducer;
        public string strDeviceName;
        public string strBoardVersion;
        public string strMainSoftVersion;
        public string strSoftVersion;
        public string strBootloaderVersion;
        public string strCommVersion;
        public string strReleaseDate;
        public string strBarcode;
        public string strSpecification;
        public int nCellNumber;
        public string MaxDischgCurrent;
        public string MaxChgCurrent;
        /// <summary>
        /// Stays -1 until an address is assigned.
        /// </summary>
        public  int ModuleAddress=-1;
    }
}
