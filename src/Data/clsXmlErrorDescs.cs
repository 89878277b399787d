/*
 * Holds error descriptions keyed by string, loaded from the 'Error' children of an XML 'Errors'
 * node. Lookups can use the bare key or the key with '.' and the current segment type appended.
 * The indexer tries the suffixed form first, while Remove and Contains try the bare key first. The
 * collection also tracks the highest error type among its entries, raising it on Add and
 * recomputing it on Remove. An unknown key resolves to the shared errNoErrorDesc entry, with the
 * requested key formatted into its text.
 */
#region using directives

using System;
using System.Collections;
using System.Text;
using global::System.Xml;

using SegPlan.Document;

#endregion

namespace SegPlan.Data
{
	/// <summary>
	/// Collection of error descriptions, accessed by their key.
	/// </summary>
	public class clsXmlErrorDescs : DictionaryBase
	{
		#region error keys

		/// <summary>
		/// The XML may hold each of these keys bare or with a segment-type suffix. The bare form
		/// serves as the fallback.
		/// </summary>
		public const string C_taskPowerSupply = "taskPowerSupply";
		public const string C_warnNotConnected = "warnNotConnected";
		public const string C_errNoErrorDesc = "errNoErrorDesc";
		public const string C_errPowerSupplyPlacement = "errPowerSupplyPlacement";
		public const string C_errNoSpurInput = "errNoSpurInput";
		public const string C_errWrongCableType = "errWrongCableType";
		public const string C_errWrongDeviceType = "errWrongDeviceType";
		public const string C_errNoMaster = "errNoMaster";
		public const string C_errTooManyMasters = "errTooManyMasters";
		public const string C_errTooManyFibas = "errTooManyFibas";
		public const string C_errTooManyTerminators = "errTooManyTerminators";
		public const string C_errPowerSupply = "errPowerSupply";
		public const string C_warnPowerSupplyVoltage = "warnPowerSupplyVoltage";
		public const string C_errPowerSupplies = "errPowerSupplies";
		public const string C_errTrunkBranchLength = "errTrunkBranchLength";
		public const string C_errNestedTrunkBranch = "errNestedTrunkBranch";
		public const string C_errWrongCableTypeB = "errWrongCableTypeB";
		public const string C_errNoStartTerm = "errNoStartTerm";
		public const string C_errNoEndTerm = "errNoEndTerm";
		public const string C_errWrongTermPos = "errWrongTermPos";
		public const string C_errTooManyCommMembers = "errTooManyCommMembers";
		public const string C_errMaxCableLength = "errMaxCableLength";
		public const string C_errFBBAtProtSpur = "errFBBAtProtSpur";
		public const string C_errSegProtAtProtSpur = "errSegProtAtProtSpur";
		public const string C_errJBAtProtSpur = "errJBAtProtSpur";
		public const string C_errSpurLength = "errSpurLength";
		public const string C_errSpliceLength = "errSpliceLength";
		public const string C_errCurrentToHigh = "errCurrentToHigh";
		public const string C_errCurrentToLow = "errCurrentToLow";
		public const string C_errVoltageToLow = "errVoltageToLow";
		public const string C_errDartHostSpurLength = "errDartHostSpurLength";
		public const string C_errDartWrongDevice = "errDartWrongDevice";
		public const string C_errDartWrongCable = "errDartWrongCable";
		public const string C_errDartTrunkMaxCableLength = "errDartTrunkMaxCableLength";
		public const string C_errTooManyDartSPs = "errTooManyDartSPs";
		public const string C_errTooManyDartLBs = "errTooManyDartLBs";
		public const string C_errDartWrongLBPos = "errDartWrongLBPos";
		public const string C_errDartWrongFDPos = "errDartWrongFDPos";

		#endregion error keys

		#region private members

		/// <summary>
		/// Keys which must be present after loading the descriptions.
		/// </summary>
		private static readonly string[] c_allNownKeys = new string[]
			{
				C_errNoErrorDesc,
				C_taskPowerSupply,
				C_errPowerSupply,
				C_warnNotConnected,
				C_warnPowerSupplyVoltage
			};

		/// <summary>
		/// Compared with '&lt;', so the result depends on the ordering of enumErrorType values.
		/// None is the starting level.
		/// </summary>
		private enumErrorType _errorLevel = enumErrorType.None;

		/// <summary>
		/// Unformatted text of the errNoErrorDesc entry, captured on the first fallback lookup. It
		/// is kept because the indexer overwrites that entry's text for every unknown key.
		/// </summary>
		private string _noErrorDescText = null;

		#endregion private members

		#region c'tors + d'tor

		public clsXmlErrorDescs()
		{
		}

		public clsXmlErrorDescs(clsXmlErrorDescs ToCopy)
		{
			// Entries are shared rather than cloned: the same clsXmlErrorDesc objects go into both
			// collections.
			this._errorLevel = ToCopy._errorLevel;
			this._noErrorDescText = ToCopy._noErrorDescText;
			foreach (clsXmlErrorDesc errorDesc in ToCopy)
			{
				this.Add(errorDesc);
			}
		}

		/// <summary>
		/// Reads all error descriptions from the 'Errors' node.
		/// </summary>
		/// <param name="refNode">The 'Errors' node</param>
		public clsXmlErrorDescs(XmlNode refNode)
		{
			// Throws for a null node or for any node not named 'Errors'.
			if (refNode == null || refNode.Name != "Errors")
			{
				throw new Exception("Wrong node to initialize ther error descriptions collection.");
			}

			XmlNodeList errorNodes = refNode.SelectNodes("Error");
			foreach (XmlNode errorNode in errorNodes)
			{
				this.Add(new clsXmlErrorDesc(errorNode));
			}

			// check that the required keys are present
			StringBuilder missingKeys = new StringBuilder();
			foreach (string key in c_allNownKeys)
			{
				// Contains also accepts the suffixed form, which here depends on
				// clsGlobals.CurrentEditDocument at construction time.
				if (!this.Contains(key))
				{
					// Each missing key is quoted, and the keys are appended back to back.
					missingKeys.Append("\"" + key + "\"");
				}
			}
			if (missingKeys.Length > 0)
			{
				throw new Exception("The following error description keys are missing:\r\n" + missingKeys.ToString());
			}
		}

		#endregion c'tors + d'tor

		#region public properties

		/// <summary>
		/// The highest error type of all contained descriptions.
		/// </summary>
		public enumErrorType ErrorLevel
		{
			get {return this._errorLevel;}
		}

		/// <summary>
		/// The error description for a key. The key is first looked up with the
		/// segment type suffix, then as it is. Unknown keys get the 'no description' entry.
		/// </summary>
		public clsXmlErrorDesc this[string key]
		{
			get
			{
				// For key "errSpurLength" with segment type FB "X", "errSpurLength.X" is tried
				// first, then "errSpurLength".
				string translatedKey = translateErrorMessage(key);
				clsXmlErrorDesc errorDesc = (clsXmlErrorDesc) Dictionary[translatedKey];
				if (errorDesc == null)
				{
					errorDesc = (clsXmlErrorDesc) Dictionary[key];
				}
				if (errorDesc == null)
				{
					// This needs the errNoErrorDesc entry. The XmlNode constructor guarantees it,
					// but the parameterless constructor does not.
					errorDesc = (clsXmlErrorDesc) Dictionary[C_errNoErrorDesc];
					// The shared fallback entry is formatted from its original text for each key.
					if (_noErrorDescText == null)
					{
						_noErrorDescText = errorDesc.Description.Text;
					}
					// Every unknown-key lookup returns this same object, rewritten with that key
					// in place of {0}.
					errorDesc.Description.Text = string.Format(_noErrorDescText, key);
				}
				return errorDesc;
			}
		}

		#endregion public properties

		#region public methods

		public void Add(clsXmlErrorDesc Element)
		{
			// The level is raised before the key checks. A duplicate that is then ignored, or an
			// element with an empty key, still affects ErrorLevel.
			if (this._errorLevel < Element.Type)
			{
				this._errorLevel = Element.Type;
			}

			if (Element.Key.Length == 0)
			{
				throw new Exception("To insert an element into the collection the element must have a key.");
			}

			// For duplicate keys the first entry wins, and later ones are dropped without an
			// error.
			if (!Dictionary.Contains(Element.Key))
			{
				Dictionary.Add(Element.Key, Element);
			}
		}

		public void Remove(string key)
		{
			// The key is looked up as it is, then with the segment type suffix.
			clsXmlErrorDesc errorDesc = (clsXmlErrorDesc) Dictionary[key];
			if (errorDesc == null)
			{
				key = translateErrorMessage(key);
				errorDesc = (clsXmlErrorDesc) Dictionary[key];
			}
			// If neither form of the key is found, nothing is removed.
			if (errorDesc != null)
			{
				this.Remove(errorDesc);
			}
		}

		public void Remove(clsXmlErrorDesc Element)
		{
			Dictionary.Remove(Element.Key);

			// recompute the error level
			this._errorLevel = enumErrorType.None;
			// A full rescan is needed because the removed entry may have held the highest level.
			// Removing the only error among warnings drops the level to the warnings' type.
			foreach (DictionaryEntry entry in Dictionary)
			{
				clsXmlErrorDesc errorDesc = entry.Value as clsXmlErrorDesc;
				if (errorDesc != null && this._errorLevel < errorDesc.Type)
				{
					this._errorLevel = errorDesc.Type;
				}
			}
		}

		public bool Contains(string key)
		{
			bool found = Dictionary.Contains(key);
			if (!found)
			{
				key = translateErrorMessage(key);
				found = Dictionary.Contains(key);
			}
			return found;
		}

		/// <summary>
		/// Hides DictionaryBase.GetEnumerator, so a foreach over this type yields clsXmlErrorDesc
		/// items, as the copy constructor relies on.
		/// </summary>
		public new clsXmlErrorDescEnum GetEnumerator()
		{
			return new clsXmlErrorDescEnum(this);
		}

		#endregion public methods

		#region private methods

		/// <summary>
		/// Appends the segment type of the current document to the key.
		/// </summary>
		private static string translateErrorMessage(string strId)
		{
			// Reads global state, so the same key can translate differently between calls. With no
			// edit document or no segment type, the key is returned unchanged.
			FrmDocument document = clsGlobals.CurrentEditDocument;
			if (document != null)
			{
				clsParamFBType segmentType = document.ProjectData.SegmentType;
				if (segmentType != null)
				{
					// "errNoMaster" with FB "X" becomes "errNoMaster.X".
					return strId + "." + segmentType.FB;
				}
			}
			return strId;
		}

		#endregion private methods
	}
} // end of namespace
