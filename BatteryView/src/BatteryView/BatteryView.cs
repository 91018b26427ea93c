/*
 * Turns XML-style attribute dictionaries into display items, status indicators and firmware-update
 * settings for a battery monitoring WinForms application, and starts that application.
 * MainWinShowInfo reads its data source, key and per-language texts at construction, and later
 * ShowVal pulls the current value from PwrCellInfo's shared lists and writes it, translated where
 * a mapping exists, into its gradient label. DynStatusShow builds on this to decide whether a
 * coloured status label should be shown. UpdateInfo holds process-wide update settings and
 * response patterns: its static constructor sets defaults, InitializeUpdateFlags overwrites them
 * from a config file, and VerifyBinFile checks a bin file's identity against the loaded
 * device/board list.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Collections.Generic;
using Ralnovex.Battery;
using BatteryView.RalnovexPort;
using LabelGradient;

namespace BatteryView
{
	/// <summary>
	/// Event payload carrying a management unit and a timestamp that the caller supplies, unlike
	/// the two classes below, which stamp themselves.
	/// </summary>
	public class ConnectionEventArgs : EventArgs
	{
		public BatManageUnit bm;
		public DateTime dt;
		public ConnectionEventArgs ( BatManageUnit bm, DateTime dt )
		{
			this.bm = bm;
			this.dt = dt;
		}
	}

	public class ScanFinishEventArgs : EventArgs
	{
		public bool IsScanSuccessful;
		public object obj;
		public DateTime dt;
		/// <summary>
		/// The timestamp is taken when the object is constructed, not when the event is handled;
		/// IsScanSuccessful keeps its default false until the caller sets it.
		/// </summary>
		public ScanFinishEventArgs ( object obj )
		{
			this.obj = obj;
			dt = DateTime.Now;
		}
	}
	public class ShiftEventArgs : EventArgs
	{
		public bool NeedReInitControl;
		public object obj;
		public DateTime dt;
		/// <summary>
		/// As with ScanFinishEventArgs, dt is the construction time and NeedReInitControl starts
		/// false.
		/// </summary>
		public ShiftEventArgs ( object obj )
		{
			this.obj = obj;
			dt = DateTime.Now;
		}
	}

	static class Program
	{
		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main ( )
		{
			Application.EnableVisualStyles ( );
			Application.SetCompatibleTextRenderingDefault ( false );
			Application.Run ( new MainFrame ( ) );
			// Environment.Exit ends the process once the main form's message loop returns, even if
			// other foreground threads are still running.
			Environment.Exit ( 0 );
		}
	}
}

namespace BatteryView.Utilities
{
	/// <summary>
	/// One configured display item: a caption label plus a gradient value label, whose value
	/// ShowVal looks up by _index in the PwrCellInfo source chosen by _datasource.
	/// </summary>
	public class MainWinShowInfo
	{
		#region declaration

		/// <summary>
		/// -1 means the item has not been resolved to a field; ShowVal and WillShow treat it as
		/// "nothing to show" until Index is set.
		/// </summary>
		protected int _index = -1;
		/// <summary>
		/// Index into PwrCellInfo.CommandDataFieldListInfoList, used only for the extendcmd source;
		/// -1 until set through CommandCategoryIndex.
		/// </summary>
		protected int _commandCategoryIndex = -1;
		protected DataSource _datasource;
		protected string _key;
		protected string _commandCategory;
		protected InditcatorDSMode _inddsmode;
		private string[] _possibleLabelText;
		protected string[] _possibleInicatorText;

		/// <summary>
		/// Maps a raw value's string form to its texts, one per language, in Language enum order;
		/// stays null unless the indicator text count is an exact multiple of the value count.
		/// </summary>
		protected Dictionary<string, string[]> _valTransDict;
		protected bool _onlyForParallel = false;
		protected bool _onlyForSingle = false;
		protected bool _realForSingle = false;
		protected bool _enable = true;
		protected LabelGradient.LabelGradient _lblGrd;
		protected System.Windows.Forms.Label _label;

		#endregion
		
		public MainWinShowInfo ( ) { }
		/// <summary>
		/// Each attribute is optional; missing ones keep defaults (notdefined source, bothsp mode,
		/// null key and texts), while malformed enum names make Enum.Parse throw out of the
		/// constructor.
		/// </summary>
		public MainWinShowInfo ( Dictionary<string, string> dict )
		{
			_lblGrd = new LabelGradient.LabelGradient ( );
			_lblGrd.Text = "--";
			_label = new Label ( );
			string strVal = string.Empty;
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "DataSource", out strVal, false ) )
			{
				// Enum.Parse is called here without ignoreCase, so the DataSource attribute must
				// match the enum member's case exactly, unlike DSMode below.
				_datasource = ( DataSource ) Enum.Parse ( typeof ( DataSource ), strVal );
			}
			else
				_datasource = DataSource.notdefined;
			// Keeps the parsed source so it can still be read after the public DataSource setter
			// replaces _datasource.
			BackupDataSource = _datasource;
			// CommandCategory is read only for extendcmd items; for other sources it stays null.
			if ( DataSource.extendcmd == _datasource )
			{
				if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "CommandCategory", out strVal, false ) )
				{
				   _commandCategory = strVal;
				}
			}
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "DSMode", out strVal, true ) )
			{
				_inddsmode = ( InditcatorDSMode ) Enum.Parse ( typeof ( InditcatorDSMode ), strVal, true );
			}
			else
				_inddsmode = InditcatorDSMode.bothsp;
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "Key", out strVal, false ) )
			{
				_key = strVal;
			}

			string key, value;
			// Both ASCII and full-width commas separate entries, so config text written with
			// either punctuation splits the same way.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "PossibleLabelText", out strVal, true ) )
			{
				char[] delim = { ',', '，' };
				string[] texts = strVal.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
				int lenMutLig = Enum.GetValues ( typeof ( Language ) ).Length;
				// There must be at least one text per Language value because the current
				// language's integer value is used directly as an array index; for example, with
				// two languages "Volt,V" passes, while "Volt" throws.
				if ( texts.Count ( ) < lenMutLig )
				{
					throw new Exception ( "possible label text count is less than multi-language count" );
				}
				_possibleLabelText = texts;
				// The first text doubles as the control Name, giving a language-independent
				// identifier, while Text follows the current language.
				_label.Name = texts [ 0 ];
				_label.Text = texts [ ( int ) MultiLanguages.Language ];
			}

			key = string.Empty;
			value = string.Empty;
			// The possible values are read into key here and used only when PossibleIndicatorText
			// is also present.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "PossibleVal", out key, true ) )
			{
			}
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "PossibleIndicatorText", out value, true ) )
			{
				char[] delim = { ',', '，' };
				string[] keys = key.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
				_possibleInicatorText = value.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
				if ( keys != null && _possibleInicatorText != null )
				{
					int lenKeys = keys.Length;
					int lenValue = _possibleInicatorText.Length;
					// The texts are grouped in blocks of lenValue / lenKeys per value. Example:
					// PossibleVal "0,1" with indicator text "a0,a1,b0,b1" gives lenLan 2, so "0"
					// maps to {a0,a1} and "1" to {b0,b1}. Counts that do not divide evenly leave
					// _valTransDict null and raw values are shown.
					if ( lenKeys > 0 && lenValue > 0 && lenValue >= lenKeys && lenValue % lenKeys == 0 )
					{
						_valTransDict = new Dictionary<string, string[ ]>();
						int lenLan = lenValue / lenKeys;
						for ( int i = 0; i < lenKeys; i++ )
						{
							string [ ] arrValue = new string [ lenLan ];
							for ( int j = 0; j < lenLan; j++ )
							{
								arrValue [ j ] = _possibleInicatorText [ j + i * lenLan ];
							}
							// Dictionary.Add throws if PossibleVal lists the same value twice.
							_valTransDict.Add ( keys [ i ], arrValue );
						}
					}
				}
			}
		}

		/// <summary>
		/// Displays the item's current value for device devindex: "null" when unresolved, "--" when
		/// the source has no value, otherwise the translated or raw text.
		/// </summary>
		public void ShowVal ( int devindex )
		{
			if ( -1 == _index )
			{
				_lblGrd.Text = "null";
				return;
			}
			object fieldValue = null;
			switch ( _datasource )
			{
				case DataSource.getpwr:
					fieldValue = PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo [ _index ].Value;
					break;
				// No lookup is done for cell data here, so fieldValue stays null and the label
				// shows "--".
				case DataSource.celldata:
					break;
				case DataSource.pwrs:
					// ArrPwrsConfigedData is indexed by device and each entry is cast to
					// List<object>; a null entry for that device leaves the label at "--".
					List<object> devFieldValues = ( List<object> ) PwrCellInfo.ArrPwrsConfigedData [ devindex ];
					if ( devFieldValues != null )
					{
						fieldValue = devFieldValues [ _index ];
					}
					break;
				case DataSource.extendcmd:
					// An extendcmd item whose category was never resolved shows the placeholder
					// instead of reading with a -1 index.
					if ( _commandCategoryIndex == -1)
					{
						_lblGrd.Text = "--";
						return;
					}
					fieldValue = PwrCellInfo.CommandDataFieldListInfoList [ _commandCategoryIndex ].DataFieldInfoList [ _index ].Value;
					break;
			}

			if ( fieldValue != null )
			{
				string strFieldValue = fieldValue.ToString ( );
				// Translation applies only when the exact string form of the value is a
				// PossibleVal key; other values are shown as they are.
				if ( _valTransDict != null && _valTransDict.Keys.Contains ( strFieldValue ) && _valTransDict [ strFieldValue ] != null )
				{
					int reallanguage = ( int ) MultiLanguages.Language;
					// The translation array has lenLan entries, so this relies on the current
					// language's integer value being below that count.
					_lblGrd.Text = _valTransDict [ strFieldValue ] [ reallanguage ];
				}
				else
				{
					_lblGrd.Text = strFieldValue;
				}
			}
			else
				_lblGrd.Text = "--";
		}

		//parallel and realparallel datasource  = DataSource.pwrs index = devindex. 
		public void ShowVal ( int devIndex, bool bParallel )
		{
			// A disabled item returns at once and keeps whatever text its label already had.
			if ( !_enable ) return;
			object fieldValue = null;
			// Outside parallel mode, and for single-only items in parallel mode, the value comes
			// from the configured getpwr list; _index must then be a valid index, because -1 is
			// not checked on these paths.
			if ( !bParallel )
			{
				fieldValue = PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo [ _index ].Value;
			}
			else
			{
				if ( _onlyForSingle ) fieldValue = PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo [ _index ].Value;
				else
				{
					// In parallel mode each device's scanned values are an object array in
					// ArrPwrsScannedData[devIndex]; each guard below returns without touching the
					// label, so stale text stays visible.
					object [ ] devFieldValues = ( object [ ] ) PwrCellInfo.ArrPwrsScannedData [ devIndex ];
					if ( devFieldValues == null ) return;
					// The device index itself must also be smaller than the length of that
					// device's value array, or nothing is displayed.
					if ( !( devIndex < devFieldValues.Count ( ) ) ) return;
					if ( _index == -1 || !( _index < devFieldValues.Count ( ) ) ) return ;
					fieldValue = devFieldValues [ _index ];
				}
			}
			// From here on, value-to-text handling matches the single-argument ShowVal.
			if ( fieldValue != null )
			{
				string strFieldValue = fieldValue.ToString ( );
				if ( _valTransDict != null && _valTransDict.Keys.Contains ( strFieldValue ) && _valTransDict [ strFieldValue ] != null )
				{
					int reallanguage = ( int ) MultiLanguages.Language;
					_lblGrd.Text = _valTransDict [ strFieldValue ] [ reallanguage ];
				}
				else
				{
					_lblGrd.Text = strFieldValue;
				}
			}
			else
				_lblGrd.Text = "--";
		}
		public void ShowVal(object[] arrPwrsScannedData, bool bRealParallel)
		{
			if ( bRealParallel )
			{
			}
			else
			{
			}
		}

		#region properties
		/// <summary>
		/// Holds the DataSource read at construction; it is independent of later changes made
		/// through the DataSource setter.
		/// </summary>
		public DataSource BackupDataSource { get; set; }
		public DataSource DataSource
		{
			get { return _datasource; }
			set { _datasource = value; }
		}
		public LabelGradient.LabelGradient LblGrd
		{
			get { return _lblGrd; }
		}
		public System.Windows.Forms.Label LabelIndtr
		{
			get { return _label; }
		}
		/// <summary>
		/// Needs PossibleLabelText to have been configured, since otherwise the array is null; the
		/// entry is chosen by the current language.
		/// </summary>
		public string PossibleLableText
		{
			get { return _possibleLabelText[ ( int ) MultiLanguages.Language ]; }
		}
		/// <summary>
		/// Indexes the flat indicator text array by language, so for grouped translations it
		/// returns the current-language text of the first value group.
		/// </summary>
		public string PossibleIndicatorText
		{
			get { return _possibleInicatorText[ ( int ) MultiLanguages.Language]; }
		} 
		public string CommandCategory
		{
			get { return _commandCategory; }
			set{ _commandCategory = value ; }
		}
		public string Key { get { return _key; } }
		public InditcatorDSMode IndicatorDSMode { get { return _inddsmode; } }
		public bool OnlyForParallel
		{
			get { return _onlyForParallel; }
		}
		public bool OnlyForSingle
		{
			get { return _onlyForSingle; }
		}
		public bool RealForSingle
		{
			get { return _realForSingle; }
		}
		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}
		public int CommandCategoryIndex
		{
			get { return _commandCategoryIndex; }
			set { _commandCategoryIndex = value; }
		}
		public bool Enable
		{
			get { return _enable; }
			set{ _enable = value ;  }
		}
		#endregion
	}

	/// <summary>
	/// Status indicator that carries a fixed colour and the value (_statusKey) at which the status
	/// counts as active; WillShow reports whether it is active now.
	/// </summary>
	public class DynStatusShow : MainWinShowInfo
	{
		/// <summary>
		/// For ERRORCODE items this is a bit number, not a value; see WillShow.
		/// </summary>
		string _statusKey;
		Color _color;
		
		public DynStatusShow ( System.Collections.Generic.Dictionary<string, string> dict )
			: base ( dict )
		{
			string strVal = string.Empty;
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "StatusKey", out strVal,true ) )
			{
				_statusKey = strVal;
			}
			// Only "yellow" and "red" are recognised, and any other given text becomes green; when
			// the attribute is absent, _color keeps its default Color value.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "Color", out strVal, true ) )
			{
				switch ( strVal )
				{
					case "yellow":
						_color = Color.Yellow;
						break;
					case "red":
						_color = Color.Red;
						break;
					default :
						_color = Color.Green;
						break;
				}
			}
		}
		/// <summary>
		/// Colour and text are always applied first, so the label is ready whichever way the check
		/// goes; the caller decides whether to show it from the return value.
		/// </summary>
		public bool WillShow ( )
		{
			object fieldValue = null;
			string strFieldValue = string.Empty;
			_lblGrd.GradientColorOne = _color;
			_lblGrd.GradientColorTwo = _color;
			// PossibleIndicatorText needs the PossibleIndicatorText attribute; without it the
			// array is null and this line throws before any source check.
			_lblGrd.Text = PossibleIndicatorText;
			switch ( _datasource )
			{
				case DataSource.getpwr:
					if ( _index == -1 )
					{
						return false;
					}
					fieldValue = PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo [ _index ].Value;
					if ( fieldValue == null ) return false;
					strFieldValue = fieldValue.ToString ( );

					// For error-code fields the value is treated as a bit mask and _statusKey as a
					// bit position. Example: value 12 with _statusKey "3" gives 12 & (1 << 3) = 8,
					// so the status is active; with _statusKey "0" it is not. Non-numeric text
					// makes int.Parse throw.
					if ( _key == DataType.ERRORCODE.ToString ( ) )
					{
						int shift = int.Parse ( _statusKey );
						int shiftedValue = int.Parse ( strFieldValue );
						if ( ( shiftedValue & ( 1 << shift ) ) != 0 )
						{
							return true;
						}
						return false;
					}
					// Other getpwr fields compare by exact string equality with _statusKey.
					if ( strFieldValue == _statusKey )
					{
						return true;
					}
					return false;
				case DataSource.celldata:
					// For cell data, _key must name a DataType member, and the status is active if
					// any scanned cell's value for that type equals _statusKey as a string.
					DataType datatype = ( DataType ) Enum.Parse ( typeof ( DataType ) , _key);

					if ( PwrCellInfo.ListDictCellScanDataFieldInfo.Any ( dict => dict [ datatype ].ToString() == _statusKey))
					{
						return true;
					}
					return false;
				// Parallel-device data is never treated as an active status here.
				case DataSource.pwrs:
					return false;
				case DataSource.extendcmd:
					// As in ShowVal, an extendcmd item needs both its category and its field index
					// to be resolved before it can be active.
					if ( _commandCategoryIndex == -1 ) return false;
					if ( _index == -1 )
					{
						return false;
					}
					fieldValue = PwrCellInfo.CommandDataFieldListInfoList [ _commandCategoryIndex ].DataFieldInfoList [ _index ].Value;
					if ( fieldValue == null ) return false;
					strFieldValue = fieldValue.ToString ( );
					if ( strFieldValue == _statusKey )
					{
						return true;
					}
					return false;
			}
			return false;
		}
	}

	//static API
	public static class UpdateInfo
	{
		/// <summary>
		/// Steps of a firmware update session; the explicit integer values let each step be stored
		/// or compared as a number.
		/// </summary>
		public enum UpdateStep : int
		{
			BeforeStart = 0,
			BinSelected = 1,
			Start = 2,
			ReSend = 3,
			Fail = 4,
			BinFinished = 5,
			ReStart = 6,
			ErrorRetry = 7,
			BacktoSystem = 8,
			EEPRClr = 9,
			Reset = 10,
			CtrlMOSONOK = 11,
			CtrlMOSONFAIL = 12,
			WriteBarCode = 13,
			WriteNoBarCode = 14,
			WriteCoul = 15,
			FailWriteCoul = 16,
			CancelWriteCoul = 17,
			Disconnect = 18,
			Complete = 19,
		};
		/// <summary>
		/// Outcome of sending one package, whether the device response or a port failure.
		/// </summary>
		public enum PackageTransFlag : int
		{
			ACK = 0,
			NAK = 1,
			CAN = 2,
			UpdateAgain = 3,
			BackSystem = 4,
			UnKnown = 5,
			PortError = 6,
		};
		/// <summary>
		/// Outcome of sending a whole bin file.
		/// </summary>
		public enum BinTransFlag : int
		{
			Finish = 0,
			EotFail = 1,
			Rtry = 2,
			Timeout = 3,
			Unknown = 4,
		};
		/// <summary>
		/// How a bin file's version is compared with a configured version; NONE accepts any
		/// version.
		/// </summary>
		public  enum VersionCheckType : int
		{
			NONE = 0,
			LESS = 1,
			LESSEQUAL = 2,
			EQUAL = 3,
			GREATER = 4,
			GREATEREQUAL = 5,
		};

		#region declaration
		/// <summary>
		/// The properties and fields in this class are static and process-wide, so every update
		/// session reads and changes the same values.
		/// </summary>
		public static string UpdateBinPath { get; set; }
		public static string BarCodeBeforeUpdate { get; set; }
		public static int PackageTryCount { get; set; }
		public static int PreDevCoul { get; set; }
		public static int PostDevCoul { get; set; }
		public static string UpdateErrorInfo { get; set; }
		public const string CheckType = "Sum Check";
		/// <summary>
		/// Single control characters stored as strings so they can be built into the Regex patterns
		/// in the static constructor.
		/// </summary>
		public static readonly string ACK = Convert.ToChar ( 0x06 ).ToString ( );
		public static readonly string NAK = Convert.ToChar ( 0x15 ).ToString ( );
		public static readonly string CANCEL = Convert.ToChar ( 0x18 ).ToString ( );
		public static readonly byte [ ] Eot = { 0x04 };


		public static int pktNum;
		public static int count;
		public static int totalcount;

		/// <summary>
		/// Patterns matched against device output during an update; the static constructor sets
		/// defaults and InitializeUpdateFlags can replace them.
		/// </summary>
		public static Regex [ ] RgxUpdataStart;
		public static Regex RgxUpdataAck;
		public static Regex RgxUpdataNak;

		public static Regex [ ] RgxUpdataLastError;
		public static Regex [ ] RgxBackSystem;
		public static Regex RgxUpdataFinish;

		/// <summary>
		/// Board name to bin name pairs from the BoardBinPair setting, rebuilt on each load.
		/// </summary>
		public static Dictionary<string, string> BoardBinDict = new Dictionary<string, string > ( );
		/// <summary>
		/// One allowed device/board/bin combination from DevBoardBinPair, with an optional version
		/// rule.
		/// </summary>
		public class DevBoardBinInfo
		{
			public string DevName;
			public List<string> BoardList = null;

			public VersionCheckType BinVersionCheckType = VersionCheckType.NONE;
			/// <summary>
			/// -1 means no version was configured; VerifyBinFile refuses any entry that has a
			/// version rule but still holds -1.
			/// </summary>
			public int ConfiguredBinVersion;

			/// <summary>
			/// Compared for exact string equality with the board info read from a bin file.
			/// </summary>
			public string ConfiguredBinBoardInfo;

			
			/// <summary>
			/// Entries built by this overload have no version rule, so any bin version passes
			/// CheckBinVersion.
			/// </summary>
			public DevBoardBinInfo ( string devName, List<string> boardList, string binBoardInfo )
			{
				DevName = devName;
				BoardList = boardList;
				BinVersionCheckType = VersionCheckType.NONE;
				ConfiguredBinVersion = -1;

				ConfiguredBinBoardInfo = binBoardInfo;
			}
			public DevBoardBinInfo ( string devName, List<string> boardList, VersionCheckType binVersionCheckType, int configuredBinVersion, string binBoardInfo )
			{
				DevName = devName;
				BoardList = boardList;
				ConfiguredBinVersion = configuredBinVersion;
				BinVersionCheckType = binVersionCheckType;

				ConfiguredBinBoardInfo = binBoardInfo;
			}

			/// <summary>
			/// Compares the given version against ConfiguredBinVersion with the configured
			/// operator; a check type outside the enum's named values gives false.
			/// </summary>
			public bool CheckBinVersion ( int version )
			{
				switch ( BinVersionCheckType )
				{
					case VersionCheckType.EQUAL :
						return version == ConfiguredBinVersion;
					case VersionCheckType.LESS :
						return version < ConfiguredBinVersion;
					case VersionCheckType.LESSEQUAL:
						return version <= ConfiguredBinVersion;
					case VersionCheckType.GREATER:
						return version > ConfiguredBinVersion;
					case VersionCheckType.GREATEREQUAL:
						return version >= ConfiguredBinVersion;
					case VersionCheckType.NONE :
						return true;
					default :
						return false;
				}
			}
		}
		public static List<DevBoardBinInfo> DevBoardBinInfoList = new List<DevBoardBinInfo> ( );

		public static List<string> ListThirdDevName = new List<string>();

		/// <summary>
		/// 读取升级文件的信息，以比较升级文件相给升级版本信息。
		/// </summary>
		public static int BinBoardInfoOffset = 0x418;
		/// <summary>
		/// 读取升级文件的信息，以比较升级文件相给升级版本信息。
		/// </summary>
		public static int BinBoardInfoLen = 0xB;
		/// <summary>
		/// 读取升级文件的信息，以比较升级文件相给升级版本信息。
		/// </summary>
		public static string BinBoardInfo = string.Empty;
		/// <summary>
		/// 读取升级文件的信息，以比较升级文件相给升级版本信息。
		/// </summary>
		public static int BinVersionOffset = 0x400;
		/// <summary>
		/// 读取升级文件的信息，以比较升级文件相给升级版本信息。
		/// </summary>
		public static int BinVersionLen = 0x4;
		/// <summary>
		/// 读取升级文件的信息，以比较升级文件相给升级版本信息。
		/// </summary>
		public static int BinVersion = -1;
		/// <summary>
		/// 升级时切换烧写边，并且开始升级。
		/// </summary>
		public static List<string> ListBinUpdataInfo = new List<string>();
		/// <summary>
		/// 强制升级情况下，未烧写边的设备可以是该版型。
		/// </summary>
		public static string CommonBoardInfo = "US2000C";
		/// <summary>
		/// Defaults below are used until InitializeUpdateFlags finds matching attributes; counts
		/// and timeouts are plain integers whose time units are set by their users.
		/// </summary>
		public static bool IsRetry = false;
		public static bool WillClrEEprom = false;
		public static int ResendCount = 20;
		public static int ConnectCount = 3;
		public static int WaitStartUpdateTimeout = 5;
		public static int WaitFinishUpdateTimeout = 5;
		public static int WaitPacketTimeout = 2;
		public static bool WriteBar = true;
		public static bool ClearEEprom = true;
		public static bool ShowSetCapacity = true;
		public static bool SetCapacityFlag = false;
		public static string Command = "updata";
		public static int BaudRate = 115200;

		#endregion

		/// <summary>
		/// Runs once before the first use of UpdateInfo. The default start pattern matches one or
		/// more NAK characters and the default error patterns match three or more NAKs or the text
		/// "updata again", ignoring case.
		/// </summary>
		static UpdateInfo ( )
		{
			PreDevCoul = -1;
			RgxUpdataStart = new Regex[] { new Regex(NAK + "{1,}") };
			RgxUpdataAck = new Regex ( ACK );
			RgxUpdataNak = new Regex ( NAK );
			RgxUpdataLastError = new Regex [] { new Regex ( NAK + "{3,}" ),
                                                new Regex(@"updata again" , RegexOptions.IgnoreCase), };
			RgxUpdataFinish = new Regex ( @"ok" , RegexOptions.IgnoreCase );
			RgxBackSystem = new Regex [ ] { new Regex ( @"back to" , RegexOptions.IgnoreCase ) };
			BoardBinDict.Clear ( );
			DevBoardBinInfoList.Clear ( );
		}
		/// <summary>
		/// Loads the update config file and applies each attribute that is present, leaving the
		/// others at their current values. Numeric and boolean parses throw on malformed text,
		/// except the three sections wrapped in try/catch.
		/// </summary>
		public static void InitializeUpdateFlags ( string updateConfigFileName )
		{
			Dictionary<string, string> dict = new Dictionary<string, string> ( );
			string strVal = string.Empty;
			XmlUtilities.XmlUtilities.LoadXmlFile ( updateConfigFileName );
			// Attributes of the "Item" nodes are collected into dict and read by name below.
			XmlUtilities.XmlUtilities.GetNodesAttrInfos ( "Item", ref dict );
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "Command", out strVal, true  ) )
			{
				Command = strVal;
			}
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "Baudrate", out strVal, true ) )
			{
				BaudRate = Convert.ToInt32 ( strVal );
			}

			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict,"ResendCount" ,out strVal, true ))
			{
				ResendCount = Convert.ToInt32 ( strVal );
			}
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict , "ConnectCount" , out strVal, true ) )
			{
				ConnectCount = Convert.ToInt32 ( strVal );
			}

			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "WaitStartUpdateTimeout", out strVal, true ) )
			{
				WaitStartUpdateTimeout = Convert.ToInt32 ( strVal );
			}
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "WaitFinishUpdateTimeout", out strVal, true ) )
			{
				WaitFinishUpdateTimeout = Convert.ToInt32 ( strVal );
			}

			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "WaitPacketTimeout", out strVal, true ) )
			{
				WaitPacketTimeout = Convert.ToInt32 ( strVal );
			}

			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "WriteBar", out strVal, true ) )
			{
				WriteBar =  bool.Parse( strVal );
			}

			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "ClearEEprom", out strVal, true ) )
			{
				ClearEEprom = bool.Parse ( strVal );
			}
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "ShowSetCapacity", out strVal, true ) )
			{
				ShowSetCapacity = bool.Parse ( strVal );
			}
			// Start flags are '#'-separated and each is either a hex code for one character or a
			// regex. Example: "0x41#ready" gives one pattern matching "A" and one matching
			// "ready". The new set is also registered with the serial port as the update-start
			// pattern, which happens only when StartFlag is present.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "StartFlag", out strVal, true ) )
			{
				char[] delim = { '#' };
				string[] starts = strVal.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
				int len = starts.Length;
				RgxUpdataStart = new Regex[ len ];
				Regex regex0x = new Regex( @"0x[a-fA-F0-9]+" );
				for ( int i = 0; i < len; i++ )
				{
					string start = starts [ i ];
					// The 0x pattern only has to occur somewhere in the token, but Convert.ToInt32
					// then needs the whole token to be hex text, optionally with the 0x prefix.
					if ( regex0x.Match ( start ).Success )
					{
						int realstart = Convert.ToInt32 ( start, 16 );
						RgxUpdataStart [ i ] = new Regex( Convert.ToChar ( realstart ).ToString() );
					}
					else
						RgxUpdataStart [ i ] = new Regex ( start );
				}
				RalnovexSerialPort.AddSyncFlags ( RalnovexSerialPort.ResponsePattern.UpdateStart, RgxUpdataStart );
			}
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "EndFlag", out strVal, true ) )
			{
				RgxUpdataFinish = new Regex ( strVal );
			}

			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "ErrorFlag", out strVal, true ) )
			{
				char[] delim = { '#' };
				string[] errors = strVal.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
				int len = errors.Length;
				RgxUpdataLastError = new Regex[ len ];
				for ( int i = 0; i < len; i++ )
				{
					string error = errors [ i ];
					// Any token that contains the text NAK is replaced by a pattern for the single
					// NAK character, so quantifiers written in that token are not kept.
					if ( error.Contains ( "NAK" ) )
						RgxUpdataLastError [ i ] = new Regex ( NAK.ToString() );
					else 
						RgxUpdataLastError [ i ] = new Regex ( error );
				}
			}

			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "BackFlag", out strVal, true ) )
			{
				char[] delim = { '#' };
				string[] backFlags = strVal.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
				int len = backFlags.Length;
				RgxBackSystem = new Regex [ len ];
				for ( int i = 0; i < len; i++ )
				{
					string backFlag = backFlags [ i ];
					RgxBackSystem [ i ] = new Regex ( backFlag );
				}
			}
			// Entries are comma-separated "board#bin" pairs; pairs that do not split into exactly
			// two parts are skipped, and a repeated board name makes Dictionary.Add throw.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "BoardBinPair", out strVal, true ) )
			{
				char[] delim = { ',' };
				char[] delim_sharp = { '#' };
				string[] boardbin = strVal.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
				int len = boardbin.Length;
				BoardBinDict.Clear ( );
				for ( int i = 0; i < len; i++ )
				{
					string bbpair = boardbin [ i ];
					string [ ] bbpairs = bbpair.Split ( delim_sharp, StringSplitOptions.RemoveEmptyEntries );

					if ( 2 == bbpairs.Length )
						BoardBinDict.Add ( bbpairs [ 0 ].Trim ( ), bbpairs [ 1 ].Trim ( ) );
				}
			}
			// Each entry is "dev#board1|board2#binInfo" or "dev#boards#versionRule#binInfo"; other
			// shapes are skipped. Here the '#' split keeps empty parts, so a blank field still
			// counts towards the part count.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "DevBoardBinPair", out strVal, true ) )
			{
				char[] delim = { ',' ,'，'};
				char[] delim_sharp = { '#' };
				string[] devboardbins = strVal.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
				int len = devboardbins.Length;
				DevBoardBinInfoList.Clear ( );
				for ( int i = 0; i < len; i++ )
				{
					string devboardbin = devboardbins [ i ].Trim();
					if ( !string.IsNullOrEmpty ( devboardbin ) )
					{
						string [ ] devboardbins_splited = devboardbin.Split ( delim_sharp );
						if ( 3 == devboardbins_splited.Length )
						{
							string devName = devboardbins_splited [ 0 ].Trim( );
							string boards = devboardbins_splited [ 1 ].Trim( );
							string binBoardInfo = devboardbins_splited [ 2 ].Trim();
							char[] delim_or = { '|' };
							string [ ] boards_arr = boards.Split ( delim_or );
							List<string> boardList = boards_arr.ToList ( );
							DevBoardBinInfo dbi = new DevBoardBinInfo ( devName, boardList, binBoardInfo );
							DevBoardBinInfoList.Add ( dbi );
						}
						else if ( 4 == devboardbins_splited.Length )
						{
							string devName = devboardbins_splited[0].Trim();
							string boards = devboardbins_splited [ 1 ].Trim ( );
							string versionInfo = devboardbins_splited [ 2 ].Trim ( );
							string binBoardInfo = devboardbins_splited [ 3 ].Trim ( );
							int binVersion = -1;
							VersionCheckType verCheckType = VersionCheckType.NONE;
							char[] delim_or = { '|' };
							string [ ] boards_arr = boards.Split ( delim_or );
							List<string> boardList = boards_arr.ToList ( );

							// The version rule is an operator word plus a major.minor number, such
							// as "GREATEREQUAL 2.3"; an unknown word leaves the check type at
							// NONE.
							if ( !string.IsNullOrEmpty ( versionInfo ) )
							{
								Regex regver = new Regex( @"[a-zA-Z]+" );
								Match match = regver.Match ( versionInfo );
								if ( match.Success )
								{
									if( Enum.TryParse<VersionCheckType>(match.Value, true, out verCheckType ) )
									{
									}
								} 
								Regex regverNum = new Regex ( @"\d+\.\d+" );
								Match matchNum = regverNum.Match ( versionInfo );
								if ( matchNum.Success )
								{
									// The version is packed as minor in byte 0 and major in byte
									// 1, then read as an Int32 in machine byte order. On a
									// little-endian machine "2.3" becomes 2 * 256 + 3 = 515. A
									// part above 255 makes Convert.ToByte throw.
									byte [ ] binVBts = new byte [ 0x4 ];
									binVBts.SetValue ( ( byte ) 0x00, 0 );
									binVBts.SetValue ( ( byte ) 0x00, 1 );
									binVBts.SetValue ( ( byte ) 0x00, 2 );
									binVBts.SetValue ( ( byte ) 0x00, 3 );
									char [ ] delim_binver = { '.' };
									string [ ] verStrs = matchNum.Value.Split ( delim_binver );
									if ( 2 == verStrs.Length )
									{
										byte verbig = Convert.ToByte ( verStrs[0], 0xA );
										byte verlil = Convert.ToByte ( verStrs[1], 0xA );
										binVBts.SetValue ( verlil, 0 );
										binVBts.SetValue ( verbig, 1 );
										binVersion = BitConverter.ToInt32 ( binVBts, 0 );

									}
								}
								else
								{
								}
							}

							// If no number was found, binVersion stays -1, and with a version rule
							// set VerifyBinFile will then report the missing version info.
							DevBoardBinInfo dbi = new DevBoardBinInfo ( devName , boardList , verCheckType ,binVersion , binBoardInfo );
							DevBoardBinInfoList.Add ( dbi );
						}
						else
						{
						}
					}
				}
			}
			// Device names are '#'-separated and deduplicated; only null, newline and
			// carriage-return characters are trimmed, so spaces are kept.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "ThirdGenDev", out strVal, true ) )
			{
				char[] delim = { '#' };
				string[] devs = strVal.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
				ListThirdDevName.Clear ( );
				if ( devs != null )
				{
					for ( int i = 0; i < devs.Length; i++ )
					{
						string thirdDev = devs [ i ].Trim ( new char [ ] { '\0', '\n', '\r' } );
						if ( !ListThirdDevName.Contains ( thirdDev ) )
						{
							ListThirdDevName.Add ( thirdDev );
						}
					}
				}
			}
			// "offset#length" in hex, for example "418#B" gives offset 0x418 and length 0xB. A
			// parse failure is swallowed and the earlier values stay.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict , "BinOffsetInfo" , out strVal , true ) )
			{
				try
				{
					char[] delim = { '#' };
					string[] boardinfos = strVal.Split ( delim , StringSplitOptions.RemoveEmptyEntries );
					if ( 2 == boardinfos.Length )
					{
						BinBoardInfoOffset = Convert.ToInt32 ( boardinfos [ 0 ].Trim ( new char [ ] { '\0', '\n', '\r' } ) , 16 );
						BinBoardInfoLen = Convert.ToInt32 ( boardinfos [ 1 ].Trim( new char[] { '\0', '\n', '\r' } ), 16);
					}
				}
				catch
				{

				}
			}
			// Same "offset#length" hex format as BinOffsetInfo, applied to the version location in
			// the bin file.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "BinVersionInfo", out strVal, true ) )
			{
				try
				{
					char[] delim = { '#' };
					string[] boardinfos = strVal.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
					if ( 2 == boardinfos.Length )
					{
						BinVersionOffset = Convert.ToInt32 ( boardinfos[ 0 ].Trim( new char[] { '\0', '\n', '\r' } ) , 16 );
						BinVersionLen = Convert.ToInt32 ( boardinfos[ 1 ].Trim ( new char[] { '\0', '\n', '\r' } ), 16 );
					}
				}
				catch
				{

				}
			}
			// Replaces the list with the new '#'-separated, deduplicated entries; an exception
			// part-way through leaves the list partly filled.
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "BinUpdateInfo", out strVal, true ) )
			{
				try
				{
					char[] delim = { '#' };
					string[] updates = strVal.Split ( delim, StringSplitOptions.RemoveEmptyEntries );
					ListBinUpdataInfo.Clear ( );
					if ( updates != null )
					{
						for ( int i = 0; i < updates.Length; i++ )
						{
							string update = updates [ i ].Trim ( new char [ ] { '\0', '\n', '\r' } );
							if ( !ListBinUpdataInfo.Contains ( update ) )
							{
								ListBinUpdataInfo.Add ( update );
							}
						}
					}
				}
				catch
				{

				}
			}
			if ( XmlUtilities.XmlUtilities.CheckAttriVal ( dict, "CommonBoardInfo", out strVal, true ) )
			{
				CommonBoardInfo = strVal;
			}
		}

		/// <summary>
		/// Entries are checked in list order. Any entry with a version rule but no configured
		/// version, if met before a matching entry, stops the check with false and sets info.
		/// Otherwise true needs an entry with the same device name, a board list containing board,
		/// an accepted version and identical bin board info. When nothing matches, the result is
		/// false and info is left unchanged.
		/// </summary>
		public static bool VerifyBinFile ( string devName, string board, int binversion, string binBoardInfo, ref string info )
		{
			foreach ( UpdateInfo.DevBoardBinInfo dbi in UpdateInfo.DevBoardBinInfoList )
			{
				if ( VersionCheckType.NONE != dbi.BinVersionCheckType )
				{
					if ( -1 == dbi.ConfiguredBinVersion )
					{
						info = "Lack of version check info for " + dbi.DevName;
						return false;
					}
				}
				if ( dbi.DevName == devName
					&& dbi.BoardList.Contains ( board )
					&& dbi.CheckBinVersion ( binversion ) )
				{
					if ( dbi.ConfiguredBinBoardInfo == binBoardInfo )
					{ 
						return true;
					}
				}
			}
			return false;
		}
	}
}
