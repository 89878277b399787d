/*
 * Loads an XML catalog from an embedded resource or from a file, validates it against an embedded
 * schema, and keeps the result as one shared XmlDocument. The other members read and edit that
 * document. They resolve devices, descriptions, graphics, bitmaps and image lists by following
 * ID-reference attributes through formatted XPath queries, and they build device objects and tree
 * nodes from what they find. Each load resets the error flag and the parse report, and a failed
 * load empties the document and shows the report in a dialog. GetCombinedImageList fills an offset
 * cache that buildTreeNodeFast reads, so it must run before tree nodes are built for elements that
 * carry an ImageIndex child.
 */
namespace SegPlan.Data {
	using System;
	using System.Windows.Forms;
	using System.IO;
	using System.Xml;
	using System.Reflection;
	using System.Xml.Schema;
	using System.Collections.Generic;
	using System.Drawing;

	/// <summary>
	/// Schnittstelle zu den XmlTags im Katalogdokument
	/// </summary>
	public class clsXmlLoader
	{
		// constant definition for Xml dataset
		public const string C_ACChecker = "ACChecker";
		/// <summary>
		/// Element and attribute names used in the catalog and project documents, kept as constants
		/// so that XPath queries and lookups all spell them the same way.
		/// </summary>
		public const string C_ACResistance = "AC_Resistance";
		public const string C_ACCapacity = "AC_Capacity";
		public const string C_ACInductivity = "AC_Inductivity";
        public const string C_addUserDevicesInSubFolder = "addUserDevicesInSubFolder";
        public const string C_Bitmap = "Bitmap";
		public const string C_Bitmaps = "Bitmaps";
		public const string C_Cable = "Cable";
		public const string C_CableData = "CableData";
		public const string C_CableLengthMax = "CableLengthMax";
		public const string C_CalculatedCurrent = "CalculatedCurrent";
		public const string C_CalculatedVoltage = "CalculatedVoltage";
		public const string C_CalculatedACVoltage = "CalculatedACVoltage";
		public const string C_CalculatedLoad = "CalculatedLoad";
		public const string C_CheckerConfigData = "CheckerConfigData";
		public const string C_CheckerData = "CheckerData";
		public const string C_Coefficients = "Coefficients";
		public const string C_CommMembersMax = "CommMembersMax";
		public const string C_ConnectionTable = "ConnectionTable";
		public const string C_CurrentInternal = "CurrentInternal";
		public const string C_DartTrunkLengthTable = "DartTrunkLengthTable";
		public const string C_Description = "Description";
		public const string C_Descriptions = "Descriptions";
		public const string C_DeviceData = "DeviceData";
		public const string C_DeviceID = "DeviceID";
		public const string C_DeviceGroupTree = "DeviceGroupTree";
		public const string C_DeviceName = "DeviceName";
        public const string C_templateIDRef = "templateIDRef";
		public const string C_DeviceTreeRoot = "DeviceTreeRoot";
		public const string C_deviceGroupType = "deviceGroupType";
		public const string C_EndDevice = "EndDevice";
		public const string C_Devices = "Devices";
        public const string C_GenericCable = "GenericCable";
        public const string C_GenericEndDevice = "GenericEndDevice";
		public const string C_EndDeviceData = "EndDeviceData";
		public const string C_EnvironmentTemperature = "EnvironmentTemperature";
		public const string C_Errors = "Errors";
		public const string C_Error = "Error";
		public const string C_FieldBusBarrierData = "FieldBusBarrierData";
		public const string C_Graphic = "Graphic";
		public const string C_Graphics = "Graphics";
		public const string C_HandheldCurrent = "HandheldCurrent";
		public const string C_HandheldCheckerTrunk = "HandheldCheckerTrunk";
		public const string C_HandheldCheckerField = "HandheldCheckerField";
		public const string C_HandheldCheckerHost = "HandheldCheckerHost";
		public const string C_HostPowerSupply = "HostPowerSupply";
		public const string C_HostOutputVoltage = "HostOutputVoltage";
		public const string C_HostOutputCurrent = "HostOutputCurrent";
		public const string C_HostSeriesResistance = "HostSeriesResistance";
		public const string C_In = "In";
		public const string C_InEndDevice = "InEndDevice";
		public const string C_InFieldBusBarrier = "InFieldBusBarrier";
		public const string C_InJunctionBox = "InJunctionBox";
		public const string C_InLPBarrier = "InLPBarrier";
		public const string C_InMaster = "InMaster";
		public const string C_InPowerSupply = "InPowerSupply";
		public const string C_InputCurrent = "InputCurrent";
		public const string C_InSegmentProtector = "InSegmentProtector";
		public const string C_InstanceDescription = "InstanceDescription";
		public const string C_IntegratedMaster = "IntegratedMaster";
		public const string C_InTerminator = "InTerminator";
		public const string C_ImageLists = "ImageLists";
		public const string C_ImageIndex = "ImageIndex";
		public const string C_JunctionBoxData = "JunctionBoxData";
		public const string C_Length = "Length";
		public const string C_LineResistance = "LineResistance";
		public const string C_LPBarrierData = "LPBarrierData";
		public const string C_MasterData = "MasterData";
		public const string C_MinACVoltage = "MinACVoltage";
		public const string C_MinInputVoltage = "MinInputVoltage";
		public const string C_MinInputCurrentFkt = "MinInputCurrentFkt";
		public const string C_MinOuputCurrent = "MinOuputCurrent";
		public const string C_MinOuputVoltage = "MinOuputVoltage";
		public const string C_MaxSpurCurrent = "MaxSpurCurrent";
		public const string C_MaxSpurVoltage = "MaxSpurVoltage";
		public const string C_MSBitmap = "MSBitmap";
		public const string C_MSpurPowerSupply = "MSpurPowerSupply";
		public const string C_MHostPowerSupply = "MHostPowerSupply";
		public const string C_NumberOfSpurs = "NumberOfSpurs";
		public const string C_Out = "Out";
		public const string C_OutFieldBusBarrier = "OutFieldBusBarrier";
		public const string C_OutJunctionBox = "OutJunctionBox";
		public const string C_OutLPBarrier = "OutLPBarrier";
		public const string C_OutPowerSupply = "OutPowerSupply";
		public const string C_OutSegmentProtector = "OutSegmentProtector";
		public const string C_OutTerminator = "OutTerminator";
		public const string C_OwnPowerSupply = "OwnPowerSupply";
		public const string C_Point = "Point";
		public const string C_Pos = "Pos";
		public const string C_PowerSupplyData = "PowerSupplyData";
		public const string C_ProjectName = "ProjectName";
		public const string C_ProjectData = "ProjectData";
		public const string C_ProjectDesc = "ProjectDesc";
		public const string C_ProtectionGroupTree = "ProtectionGroupTree";
		public const string C_ProtectWithSAA = "ProtectWithSAA";
		public const string C_RedundantConnection = "RedundantConnection";
		public const string C_SeriesResistance = "SeriesResistance";
		public const string C_SegmentType = "SegmentType";
		public const string C_ShortCircuitSpurCurrent = "ShortCircuitSpurCurrent";
		public const string C_ShortCircuitChecker = "ShortCircuitChecker";
		public const string C_SpliceLengthMax = "SpliceLengthMax";
		public const string C_Spur = "Spur";
		public const string C_SpurFieldBusBarrier = "SpurFieldBusBarrier";
		public const string C_SpurJunctionBox = "SpurJunctionBox";
		public const string C_SpurLengthTable = "SpurLengthTable";
		public const string C_SpurSegmentProtector = "SpurSegmentProtector";
		public const string C_SpurSeriesResistance = "SpurSeriesResistance";
		public const string C_SpurSumSeriesResistance = "SpurSumSeriesResistance";
		public const string C_SpurSumVoltageDrop = "SpurSumVoltageDrop";
		public const string C_StdSpurCurrent = "StdSpurCurrent";
		public const string C_StdSpurLength = "StdSpurLength";
		public const string C_SubSpurLengthDelta = "SubSpurLengthDelta";
		public const string C_SubSpurLengthMax = "SubSpurLengthMax";
		public const string C_Tag = "Tag";
		public const string C_TagDesc = "TagDesc";
		public const string C_Task = "Task";
		public const string C_Terminator = "Terminator";
		public const string C_TerminatorData = "TerminatorData";
		public const string C_TempCoefficient = "TempCoefficient";
		public const string C_TextBox = "TextBox";
		public const string C_TransparentColor = "TransparentColor";
        public const string C_UserDevices = "User Devices";
		public const string C_VoltageDrop = "VoltageDrop";
		public const string C_Warning = "Warning";
		public const string C_a = "a";
		public const string C_b = "b";
		// attributes:
		public const string C_bmpIDRef = "bmpIDRef";
		/// <summary>
		/// The ...IDKey attributes name an element, and the matching ...IDRef attributes point at
		/// that key from elsewhere in the document. The static Get... helpers further down follow
		/// these pairs.
		/// </summary>
		public const string C_bmpIDKey = "bmpIDKey";
		public const string C_bmpIDRefAlternative = "bmpIDRefAlternative";
		public const string C_bmpAlternativeSwitchValue = "bmpAlternativeSwitchValue";
		public const string C_bottom = "bottom";
		public const string C_c = "c";
		public const string C_checkerConfigDataRef = "checkerConfigDataRef";
		public const string C_checkerConfigDataKey = "checkerConfigDataKey";
		public const string C_connectorType = "connectorType";
		public const string C_d = "d";
		public const string C_dataValue = "dataValue";
		public const string C_descriptionIDRef = "descriptionIDRef";
		public const string C_descFieldBusSelection = "descFieldBusSelection";
        public const string C_descCableSelection = "descCableSelection";
		public const string C_deviceIDKey = "deviceIDKey";
		public const string C_deviceIDRef = "deviceIDRef";
		public const string C_deviceDatasheetLinkKey = "datasheetLinkKey";
		public const string C_descIDKey = "descIDKey";
		public const string C_oldDeviceIDRef = "oldDeviceIDRef";
		public const string C_protected = "protected";
		public const string C_numberBitmaps = "numberBitmaps";
		public const string C_errorDefIDKey = "errorDefIDKey";
		public const string C_errorDefType = "errorDefType";
		public const string C_fieldBusType = "fieldBusType";
		public const string C_format = "format";
		public const string C_graphicIDKey = "graphicIDKey";
		public const string C_graphicIDRef = "graphicIDRef";
		public const string C_help = "help";
		public const string C_helpDocument = "helpDocument";
		public const string C_helpKey = "helpKey";
		public const string C_horz = "horz";
		public const string C_imgIdx = "imgIdx";
		public const string C_ImageList = "ImageList";
		public const string C_imgIdxSel = "imgIdxSel";
		public const string C_imgListIDRef = "imgListIDRef";
		public const string C_imgListIDKey = "imgListIDKey";
		public const string C_indexOffset = "indexOffset";
		public const string C_isCommunicating = "isCommunicating";
		public const string C_isConst = "isConst";
		public const string C_isDart = "isDart";
		public const string C_isEndDevice = "isEndDevice";
		public const string C_isProtecting = "isProtecting";
		public const string C_isVisible = "isVisible";
		public const string C_labelValue = "labelValue";
		public const string C_middle = "middle";
		public const string C_min = "min";
		public const string C_minWidth = "minWidth";
		public const string C_minHeight = "minHeight";
		public const string C_max = "max";
		public const string C_mainType = "mainType";
		public const string C_manufacturer = "manufacturer";
		public const string C_maxLength = "maxLength";
		public const string C_multiline = "multiline";
		public const string C_name = "name";
		public const string C_protectionType = "protectionType";
		public const string C_redundant = "redundant";
		public const string C_redundantMaster = "redundantMaster";
		public const string C_right = "right";
		public const string C_scaleFactor = "scaleFactor";
		public const string C_text = "text";
		public const string C_category = "category";
		public const string C_modificationID = "modificationID";
		public const string C_category_user = "user";
		public const string C_category_template = "template";
		public const string C_type = "type";
		public const string C_typeAnyParameter = "typeAnyParameter";
		public const string C_typeParBool = "typeParBool";
		public const string C_typeParDouble = "typeParDouble";
		public const string C_typeParFktCoefficients = "typeParFktCoefficients";
		public const string C_typeParLong = "typeParLong";
		public const string C_typeParString = "typeParString";
		public const string C_unit = "unit";
		public const string C_value = "value";
		public const string C_x = "x";
		public const string C_y = "y";
        public const string C_UserFolder = "folder";
        public const string C_XPathSeparator = "/";
        public const string C_XPathBitmapIDKey = "*/Bitmaps/Bitmap[@bmpIDKey = \"{0}\"]";
		public const string C_XPathCheckerConfigData = "//CheckerConfigDatas/CheckerConfigData [@checkerConfigDataKey = \"{0}\"]";
		public const string C_XPathDescriptionIDKey = "*/Descriptions/Description[@descIDKey = \"{0}\"]";
		public const string C_XPathDeviceIDKey = "*/Devices/Device[@deviceIDKey = \"{0}\"]";
		/// <summary>
		/// A union of two relative paths, so a query on a Device element returns its first
		/// EndDeviceData or CableData child under DeviceData, whichever comes first in document
		/// order.
		/// </summary>
		public const string C_XPathEndDeviceData = C_DeviceData + "/" + C_EndDeviceData + "|" + C_DeviceData + "/" + C_CableData; 
		public const string C_XPathErrors = "*/Errors";
		public const string C_XPathImageListIDKey = "*/ImageLists/ImageList[@imgListIDKey = \"{0}\"]";
		public const string C_XPathImageLists = "*/ImageLists/ImageList";
		public const string C_XPathGraphic = "*/Graphics/Graphic";
		public const string C_XPathGraphicIDKey = "*/Graphics/Graphic[@graphicIDKey = \"{0}\"]";
		public const string C_XPathProjectDataSet = "//ProjectData/ProjectDataSet";
		public const string C_XPathProjectDescription = "//ProjectData/ProjectDescription";
		public const string C_XPathProtectionGroup = "*/" + C_DeviceTreeRoot + "/FieldBusTree[@" + C_fieldBusType + "=\"{0}\"]/" + C_ProtectionGroupTree + "[@" + C_protectionType + "=\"{1}\"]";
        /// <summary>
        /// Starts with ".//", so it searches all descendants of the node it is run on rather than
        /// the whole document.
        /// </summary>
        public const string C_XPathDeviceGroupTree = ".//" + C_DeviceGroupTree + "[@" + C_deviceGroupType + " = \"{0}\"]";
        public const string C_XPathGenericEndDevice = ".//DeviceGroupTree/DeviceID[@" + C_deviceIDRef + " = \"{0}\"]";
		/// <summary>
		/// Takes three placeholders, in order: field bus type, protection type and device group
		/// type. It searches the whole document from any DeviceTreeRoot element.
		/// </summary>
		public const string C_XPathDeviceTree = "//" + C_DeviceTreeRoot + 
            "/FieldBusTree[@" + C_fieldBusType + "=\"{0}\"]/" + C_ProtectionGroupTree + "[@" + C_protectionType + "=\"{1}\"]" +
            "/" + C_DeviceGroupTree + "[@" + C_deviceGroupType + " = \"{2}\"]";

		#region private fields ------------------------------------------------

		/// <summary>
		/// Accumulated report text from the last load or validation. ShowParserError displays it.
		/// </summary>
		private string _parseResult;
		/// <summary>
		/// Set by the catch blocks and by validationHandler. Each load and ValidateAgain resets it
		/// first.
		/// </summary>
		private bool _hasErrors;
		/// <summary>
		/// The single document that every instance method works on. It is readonly, so loads refill
		/// this object instead of replacing it, and a failed load leaves it empty through
		/// RemoveAll.
		/// </summary>
		private readonly XmlDocument _xmlDocRoot = new XmlDocument();
		/// <summary>
		/// Maps an imgListIDKey to that list's indexOffset attribute. GetCombinedImageList fills
		/// it, buildTreeNodeFast reads it, and the file overload of LoadAndValidateDocument clears
		/// it.
		/// </summary>
		private readonly Dictionary<string, int> _cacheImageListOffset = new Dictionary<string, int>();

		#endregion private fields --------------------------------------------------

		#region public methods ------------------------------------------------------

		/// <summary>
		/// Lädt und validiert ein XML-Dokument für ein SEGplan Kataloginterface
		/// </summary>
		/// <param name="XmlResource">Name der Ressource, aus der der Katalog geladen werden soll</param>
		/// <param name="strSchemaName">SchemaName des zu ladenden Dokuments</param>
		public void LoadAndValidateDocument(string XmlResource, string strSchemaName)
		{
			// The same settings object collects the schema and the handlers, and its
			// ValidationType is written to the report at the end.
			var settings = new XmlReaderSettings(); 
			_hasErrors = false;
			_parseResult = "";

			// Both resource names are looked up in the assembly that defines the runtime type of
			// this instance, so a subclass in another assembly supplies its own schema and catalog
			// resources.
			var assembly = Assembly.GetAssembly(GetType());
			Stream schemaStream;
			Stream catalogStream;
			try
			{
				schemaStream = assembly.GetManifestResourceStream(strSchemaName);
				catalogStream = assembly.GetManifestResourceStream(XmlResource);
			}
			catch (Exception ex)
			{
				// This replaces the report instead of appending to it, and the method returns
				// without touching the current document.
				_parseResult = ex.Message;
				ShowParserError();
				return;
			}
			// Constructed with XmlNodeType.Element, the reader parses the stream as an element
			// fragment, which is why ConformanceLevel.Auto is set on the settings below.
			var catalogTextReader = new XmlTextReader(catalogStream, XmlNodeType.Element, null);

			try
			{
				_parseResult += "Loading Schema\r\n--------------------------\r\n";
				var schema = XmlSchema.Read(schemaStream, null);
				settings.Schemas.Add(schema);
				// The handler is attached both to the reader settings and to the schema set.
				// Validation problems during Load are therefore appended to the report and set
				// _hasErrors instead of throwing, and the whole document is still read.
				settings.ValidationEventHandler += validationHandler;
				settings.Schemas.ValidationEventHandler += validationHandler;
				settings.ValidationType = ValidationType.Schema;
				settings.ConformanceLevel = ConformanceLevel.Auto;
				var readerSettings = XmlReader.Create(catalogTextReader, settings);

				_parseResult += "Validation Started\r\n--------------------------\r\n";
				// Load validates while reading, and the Validate call then checks the finished
				// in-memory tree once more. Both report through validationHandler.
				_xmlDocRoot.Load(readerSettings);
				_xmlDocRoot.Validate(validationHandler);
			}
			
			catch (XmlException ex)
			{
				_hasErrors = true;

				// Parse errors and schema errors produce the same report entry. Only the exception
				// message is kept.
				_parseResult += "***Xml error\r\n";
				_parseResult += $"  Message:{ex.Message}\r\n";
			}
			catch (XmlSchemaException ex)
			{
				_hasErrors = true;

				_parseResult += "***Xml error\r\n";
				_parseResult += $"  Message:{ex.Message}\r\n";
			}
			

			// These lines run on success and on a caught XML or schema error alike, so the report
			// always ends with the validation footer.
			_parseResult += "Validation finished\r\n--------------------------\r\n";
			_parseResult += "Validation Type was:" + settings.ValidationType;
			catalogStream.Close();

			// _hasErrors can be true even when nothing was thrown, because validationHandler sets
			// it. In both cases the loaded content is discarded.
			if (_hasErrors)
			{
				_xmlDocRoot.RemoveAll();
				ShowParserError();
			}
		}
        

		/// <summary>
		/// Lädt und validiert ein XML-Dokument für ein SEGplan Kataloginterface
		/// </summary>
		/// <param name="XMLFile">Liegt die Datei als FileInfo vor</param>
		/// <param name="strSchemaFile">Schemafile to validate against</param>
		/// <param name="bDecript">true...entschlüsseln</param>
		protected bool LoadAndValidateDocument(FileInfo XMLFile, string strSchemaFile, bool bDecript)
		{
			// This overload reads a file, can decrypt it first, and reports success through its
			// return value. It also drops the image-list offset cache, so GetCombinedImageList has
			// to run again after loading.
			var settings = new XmlReaderSettings(); 
			_hasErrors = false;
			_parseResult = "";
           _cacheImageListOffset.Clear();

			FileStream XmlFileStream = null;
			try
			{
				XmlFileStream = new FileStream(XMLFile.FullName, FileMode.Open, FileAccess.Read);
			}
			catch (Exception ex)
			{
				// If the file cannot be opened, the method reports the exception, shows the dialog
				// and returns false before the schema is looked up.
				_parseResult = ex.Message;
				ShowParserError();
				return false;
			}

			MemoryStream XmlStreamDecrypted = null;
			var assembly = Assembly.GetAssembly(GetType());
			Stream schemaStream;
			try
			{
				// The schema always comes from the embedded resources, even though the catalog
				// comes from disk.
				schemaStream = assembly.GetManifestResourceStream(strSchemaFile);
			}
			catch (Exception ex)
			{
				_parseResult = ex.Message;
				ShowParserError();
				return false;
			}

			StreamReader streamReader;
			// When bDecript is true, the whole file is decoded into memory by doDecrypt and read
			// from there. Otherwise the file stream is read directly.
			if (bDecript)
			{
				XmlStreamDecrypted = new MemoryStream(doDecrypt(XmlFileStream));
				streamReader = new StreamReader(XmlStreamDecrypted);
			}
			else
			{
				streamReader = new StreamReader(XmlFileStream);
			}

			try
			{
				// The whole document is read into a string so that the text replacement below can
				// run before any XML parsing.
				var XmlString = streamReader.ReadToEnd();

				// support old idoc file version 1.0 formatted data
				// covert: protectionType="nonHaz" to: protectionType="NonHaz"
				XmlString = XmlString.Replace("protectionType=\"nonHaz\"", "protectionType=\"NonHaz\"");

				// A StreamReader closes the stream it wraps, so this also closes XmlFileStream or
				// the decrypted MemoryStream. The explicit Close calls further down still run even
				// when an exception skipped this line.
				streamReader.Close();

				var stringReader = new StringReader(XmlString);

				_parseResult += "Loading Schema\r\n--------------------------\r\n";
				var schema = XmlSchema.Read(schemaStream, null);
				settings.Schemas.Add(schema);
				// No validation handler is attached to these settings, unlike the resource
				// overload. A schema violation during Load is raised as an XmlSchemaException,
				// caught below, and loading stops at the first such error. Only the later Validate
				// call reports through validationHandler.
				settings.ValidationType = ValidationType.Schema;
				settings.ConformanceLevel = ConformanceLevel.Auto;
				var readerSettings = XmlReader.Create(stringReader, settings);

				_parseResult += "Validation Started\r\n--------------------------\r\n";
				_xmlDocRoot.Load(readerSettings);
				_xmlDocRoot.Validate(validationHandler);
			}
			catch (XmlException ex)
			{
				_hasErrors = true;

				_parseResult += "***Xml error\r\n";
				_parseResult += $"  Message:{ex.Message}\r\n";
			}
			catch (XmlSchemaException ex)
			{
				_hasErrors = true;

				_parseResult += "***Xml error\r\n";
				_parseResult += $"  Message:{ex.Message}\r\n";
			}

			catch (Exception ex)
			{
				_hasErrors = true;

				// A catch-all, absent from the resource overload, so that problems such as I/O or
				// decoding failures also end in the report and a false result instead of
				// propagating.
				_parseResult += "***General error\r\n";
				_parseResult += $"  Message:{ex.Message}\r\n";

			}

			_parseResult += "Validation finished\r\n--------------------------\r\n";
			_parseResult += "Validation Type was:" + settings.ValidationType;
			if (XmlStreamDecrypted != null)
				XmlStreamDecrypted.Close();

			XmlFileStream.Close();

			// The result is false either after a thrown error or when validationHandler flagged a
			// problem during Validate. The document is emptied in both cases.
			if (_hasErrors)
			{
				_xmlDocRoot.RemoveAll();
				ShowParserError();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Re-checks the current in-memory document, for example after edits, without reloading it.
		/// A thrown error replaces the report with just its message, and the dialog appears only if
		/// something was found.
		/// </summary>
		public void ValidateAgain()
		{
			try
			{
				_hasErrors = false;
				_parseResult = "";
				_xmlDocRoot.Validate(validationHandler);
			}
			catch (XmlException ex)
			{
				_parseResult = ex.Message;
				_hasErrors = true;
			}
			catch (XmlSchemaException ex)
			{
				_parseResult = ex.Message;
				_hasErrors = true;
			}
			if (_hasErrors)
				ShowParserError();
		}

		/// <summary>
		/// Das FXC-Dokument
		/// </summary>
		public XmlDocument Document
		{
			get {return _xmlDocRoot; }
		}

		/// <summary>
		/// True wenn Fehler auftraten
		/// </summary>
		public bool HasErrors
		{
			get { return _hasErrors;}
		}

		/// <summary>
		/// Validierungsbericht
		/// </summary>
		public string ParseResult
		{ 
			get {return _parseResult;}
		}

		/// <summary>
		/// Eine Imagelist mit allen im Doc enthaltenen Bitmaps erzeugen
		/// </summary>
		/// <returns></returns>
		public ImageList GetCombinedImageList()
		{
			// Builds one ImageList from every ImageLists/ImageList element whose bitmap resolves,
			// and rebuilds the offset cache from those same elements.
			var NewImagelist = new ImageList();
			_cacheImageListOffset.Clear();

			var ndlBitmaps = _xmlDocRoot.SelectNodes(C_XPathImageLists);
            foreach (XmlNode node in ndlBitmaps)
            {
                // The bmpIDRef attribute is handed to clsXmlBitmap. Only entries for which it
                // reports IsBitmap are added to the list and to the cache, so other entries get no
                // offset.
                var bitmapIDRef = new clsXmlBitmap(node.Attributes.GetNamedItem(C_bmpIDRef));
                if (bitmapIDRef.IsBitmap)
                {
                    // AddStrip cuts the bitmap into several images of the list's image size. The
                    // cached offset, however, is read from the indexOffset attribute and not
                    // counted here, so the attributes must match the real order and size of the
                    // strips. RecalculateImgListOffsets keeps them consistent.
                    NewImagelist.Images.AddStrip(bitmapIDRef.Bmp);
                    int index = System.Xml.XmlConvert.ToInt32(node.Attributes.GetNamedItem(C_indexOffset).Value);
                    string id = node.Attributes.GetNamedItem(C_imgListIDKey).Value;
                    // Dictionary.Add throws if two image lists share the same imgListIDKey.
                    _cacheImageListOffset.Add(id, index);
                }
            }
			return NewImagelist;
		}

		/// <summary>
		/// Ein Geräteobjekt wird erzeugt
		/// </summary>
		/// <param name="node">deviceIDRef node</param>
		public clsStdDevice CreateDevice(XmlNode node)
		{
			// node may be an element with a deviceIDRef attribute, or that attribute itself. Any
			// other node type, a missing or empty reference, or an unknown device returns null.
			string strDeviceID = "";
			if (node != null)
			{
				if (node.NodeType == XmlNodeType.Element) 	//alter knoten
				{
					var nodeXml = node.Attributes.GetNamedItem(C_deviceIDRef);
					if (nodeXml == null) return null;
					strDeviceID = nodeXml.Value;
				}
                if (node.NodeType == XmlNodeType.Attribute)	//deviceID <> XmlDeviceData
				{
                    if (node.Name != C_deviceIDRef) return null;
                    strDeviceID = node.Value;
                }

				if (strDeviceID.Length == 0) return null;

				XmlNode XmlDevice = _xmlDocRoot.SelectSingleNode(string.Format(C_XPathDeviceIDKey, strDeviceID));

				if (XmlDevice == null)
					return null;		//keine DeviceID vorhanden
				var XmlData = XmlDevice.SelectSingleNode(C_DeviceData);
				if (XmlData != null)
				{
					// Only the first child of DeviceData decides the device class. Its element
					// name is matched against the known data element names.
					XmlData = XmlData.ChildNodes[0];
					if (XmlData == null)
						return null;	//keine DeviceData zu DeviceID vorhanden

					switch (XmlData.Name)
					{
						case C_MasterData:
							// Each class receives the original reference node, not the resolved
							// Device element, so it can resolve the device data itself.
							return new clsDevMaster(node);
						case C_CableData:
							return new clsDevCable(node);
						case C_PowerSupplyData:
							return new clsDevPowerSupply(node);
						case C_JunctionBoxData:
							return new clsDevJunctionBox(node);
						case C_FieldBusBarrierData:
							return new clsDevFieldBusBarrier(node);
						case C_TerminatorData:
							return new clsDevTerminator(node);
						case C_LPBarrierData:
							return new clsDevLPBarrier(node);
						case C_EndDeviceData:
							return new clsDevEndDevice(node);
						default:
							// An unrecognized data element and a device without DeviceData both
							// produce the simple device class.
							return new clsDevSimple(node);
					}
				}
				return new clsDevSimple(node);
			}
			return null;
		}

		public clsXmlErrorDescs GetErrorDescs()
		{
			// Finds the first Errors element one level below the root. The result may be null, and
			// it is passed to clsXmlErrorDescs as it is.
			var Errors = _xmlDocRoot.SelectSingleNode(C_XPathErrors);
			return new clsXmlErrorDescs(Errors);        
		}

		public void SaveDocument(FileInfo strName)
		{
			// Writes the current document as it is, including any edits made through the Update
			// and Save methods.
			Document.Save(strName.FullName);
		}

        /// <summary>
        /// Convenience method to build a treenode based on the descrption attribute out of the node attribute
        /// </summary>
        /// <param name="node">The node to search for</param>
        /// <returns>A new TreeNode with text==Descriptionattribut value of the node</returns>
        public TreeNode CreateDeviceTreeNode(XmlNode node)
        {
            // An empty title makes buildTreeNodeFast take the text from the node's description.
            return buildTreeNodeFast(string.Empty, node);
        }
		public TreeNode CreateDeviceTreeNode(string title, XmlNode node)
		{
			return buildTreeNodeFast(title, node);
		}

        /// <summary>
        /// Convenience method to recalculate eimageindexes
        /// </summary>
        public void RecalculateImgListOffsets()
        {
            // Rewrites each image list's indexOffset as the running total of the numberBitmaps
            // values before it, in document order. For example, lists with 4, 6 and 2 bitmaps get
            // offsets 0, 4 and 10. The cache is not touched, so GetCombinedImageList has to run
            // again to use the new offsets.
            int Offset = 0;
            var nodeList = _xmlDocRoot.SelectNodes(C_XPathImageLists);
            foreach (XmlNode node in nodeList)
            {
                var NewAttribute = node.Attributes.GetNamedItem(C_indexOffset);
                NewAttribute.Value = Offset.ToString();
                NewAttribute = node.Attributes.GetNamedItem(C_numberBitmaps);
                Offset += Convert.ToInt32(NewAttribute.Value);
            }
        }
        
        #endregion public methods -----------------------------------------------------

		#region private methods -----------------------------------------------
		/// <summary>
		/// Used while loading and by ValidateAgain. Any event, including warnings, marks the
		/// document as having errors, and the severity and message are added to the report.
		/// </summary>
		private void validationHandler(Object sender, ValidationEventArgs args)
		{
			_hasErrors = true;
			_parseResult += "***Validation error\r\n";
			_parseResult += $"  Severity:{args.Severity}\r\n";
			_parseResult += $"  Message:{args.Message}\r\n";
		}

		/// <summary>
		/// Builds a TreeNode whose Tag is the XML node itself, so the tree can be mapped back to
		/// the document. The text comes from the given title, or from the node's description when
		/// the title is null or empty.
		/// </summary>
		private TreeNode buildTreeNodeFast(string title, XmlNode node)
		{
			var Text = title;
			clsXmlDescription description;
			if (string.IsNullOrEmpty(title))
			{
				description = new clsXmlDescription(node);
				Text = description.Text;
			}

			// Without an ImageIndex child, the node is created without image indexes.
			var indexNode = node.SelectSingleNode(C_ImageIndex);

            TreeNode NewItem;
            if (indexNode != null)
            {
                var XmlImageNode = indexNode.Attributes.GetNamedItem(C_imgListIDRef);
                // Reads the offset cache, so GetCombinedImageList must already have run and must
                // have cached this list. An unknown key throws KeyNotFoundException.
                int imageOffset = _cacheImageListOffset[XmlImageNode.Value];

                // The list-local index is shifted into the combined list. For example, a cached
                // offset of 10 and imgIdx 2 give image index 12.
                var imageIndex = imageOffset + XmlConvert.ToInt32(indexNode.Attributes.GetNamedItem(C_imgIdx).Value);

                XmlImageNode = indexNode.Attributes.GetNamedItem(C_imgIdxSel);
                int imageIndexSelected;
                if (XmlImageNode != null)
                {
                    imageIndexSelected = imageOffset + XmlConvert.ToInt32(indexNode.Attributes.GetNamedItem(C_imgIdxSel).Value); ;
                }
                else {imageIndexSelected = imageIndex;}
                NewItem = new TreeNode(Text, imageIndex, imageIndexSelected);
            }
            else
            {
                NewItem = new TreeNode(Text);
            }

            NewItem.Tag = node;
			// Name is set to the display text, so searching the tree's node collection by key
			// finds nodes by this text.
			NewItem.Name = Text;
			return NewItem;
		}

		/// <summary>
		/// eine einfache Decryption
		/// </summary>
		/// <param name="dataStream">Input-Stream der zu entschlüsselnden Daten</param>
		/// <returns>dataStream als entschlüsseltes byteArray</returns>
		private static Byte[] doDecrypt(Stream dataStream)
		{
			// Each output byte is its input byte XORed with the previous input byte, not the
			// previous output. The first byte uses this starting value instead.
			Byte Seed = 80;
			// The stream is rewound and read from the start in a single Read call for its full
			// Length, so it has to be seekable and report a length. Files longer than int.MaxValue
			// bytes do not fit the cast.
			dataStream.Seek(0, SeekOrigin.Begin);

			int Length = (int) dataStream.Length;
			var arrBytesDecodedInput = new Byte[Length];
			var arrDecodedBuffer = new Byte[Length];

			dataStream.Read(arrBytesDecodedInput, 0, Length);

			for (int n = 0; n < arrBytesDecodedInput.Length; n++)
			{
				// The encoded byte is saved before Seed is overwritten, because it becomes the key
				// for the next byte.
				Byte revBytes = arrBytesDecodedInput[n];
				// do XOR
				Seed = (Byte) (arrBytesDecodedInput[n] ^ Seed);
				// pass encoded data to io-buffer
				arrDecodedBuffer[n] = Seed;
				// seek next byte
				Seed = revBytes;
			}
			return arrDecodedBuffer;
		}

        public static XmlNode GetDescriptionByDevice(XmlNode nodeDevice)
        {
            // Follows the device's descriptionIDRef attribute to the matching Description element
            // in the owner document. If the attribute is missing, NewAttribute is null and the
            // next line throws.
            var NewAttribute = nodeDevice.Attributes.GetNamedItem(C_descriptionIDRef);
            string strJoin = string.Format(C_XPathDescriptionIDKey, NewAttribute.Value);
            return nodeDevice.OwnerDocument.SelectSingleNode(strJoin);
        }

        public static XmlNode GetDeviceByDeviceID(XmlNode nodeDeviceId)
        {
            // Resolves a reference node's deviceIDRef to its Device element. Unlike CreateDevice,
            // it expects an element carrying that attribute, not the attribute itself.
            var NewAttribute = nodeDeviceId.Attributes.GetNamedItem(C_deviceIDRef);
            string strJoin = string.Format(C_XPathDeviceIDKey, NewAttribute.Value);
            return nodeDeviceId.OwnerDocument.SelectSingleNode(strJoin);
        }

        public static XmlNode GetBitmapNodeByDevice(XmlNode nodeDevice)
        {
            // A two-step lookup: from the device to its Graphic through graphicIDRef, then from
            // the graphic to its Bitmap through bmpIDRef. Null is returned when either the graphic
            // or its bmpIDRef is missing.
            var graphicNode = GetGraphicByDevice(nodeDevice);
            if (graphicNode != null)
            {
                var node = graphicNode.Attributes.GetNamedItem(C_bmpIDRef);
                if (node == null)
                {
                    return null;
                }
                var strJoin = string.Format(C_XPathBitmapIDKey, node.Value);
                return nodeDevice.OwnerDocument.SelectSingleNode(strJoin);
            }
            return null;
        }

        public static XmlNode GetGraphicByDevice(XmlNode nodeDevice)
        {
            var NewAttribute = nodeDevice.Attributes.GetNamedItem(C_graphicIDRef);
            var strJoin = string.Format(C_XPathGraphicIDKey, NewAttribute.Value);
            return nodeDevice.OwnerDocument.SelectSingleNode(strJoin);
        }

		public static XmlNode GetImglistByDeviceID(XmlNode nodeDeviceId)
		{
			// Returns null when the node has no ImageIndex child. Otherwise it returns the
			// ImageList element named by that child's imgListIDRef, which can also be null.
			var ImageIndex = nodeDeviceId.SelectSingleNode(C_ImageIndex);
			if (ImageIndex != null)
			{
				var NewAttribute = ImageIndex.Attributes.GetNamedItem(C_imgListIDRef);
				string strJoin = string.Format(C_XPathImageListIDKey, NewAttribute.Value);
				ImageIndex = nodeDeviceId.OwnerDocument.SelectSingleNode(strJoin);
			}

			return ImageIndex;
		}

        public static XmlNode GetImglistBitmapByDeviceID(XmlNode nodeDeviceId)
        {
            // Goes one step further than GetImglistByDeviceID, from the image list to the Bitmap
            // element named by its bmpIDRef attribute.
            var ImageIndex = GetImglistByDeviceID(nodeDeviceId);
            if (ImageIndex != null && ImageIndex.Attributes != null)
            {
                var NewAttribute = ImageIndex.Attributes.GetNamedItem(C_bmpIDRef);
                var strJoin = string.Format(C_XPathBitmapIDKey, NewAttribute.Value);
                return nodeDeviceId.OwnerDocument.SelectSingleNode(strJoin);
            }
            return null;
        }

		public static void UpdateParameter(clsStdParameter param, XmlNode nodeDeviceId)
		{
			// The parameter's Name must equal the name of a child element of the device's
			// EndDeviceData or CableData. Its value attribute receives the parameter's XML text.
			var parameterName = param.Name;
			var nodeDevice = GetDeviceByDeviceID(nodeDeviceId);
			if (nodeDevice != null)
			{
				// Only the existence of the Device is checked. A device without this data element,
				// without a matching child, or a child without a value attribute makes one of the
				// following lines throw.
				var nodeEndDeviceData = nodeDevice.SelectSingleNode(C_XPathEndDeviceData);
				var deviceParam = nodeEndDeviceData.SelectSingleNode(parameterName);
				var newAttr = deviceParam.Attributes.GetNamedItem(C_value);
				newAttr.Value = param.XmlValue;
			}	
		}

		#region only for manual
		/// <summary>
		/// With bUpdate true, the parameter is written into an attribute named after it on the
		/// device's Description, and the attribute is created if needed. With bUpdate false, the
		/// value is read back into the parameter when that attribute exists.
		/// </summary>
		public void UpdateDescription(clsStdParameter param, XmlNode nodeDeviceId, bool bUpdate)
		{
            var parameterName = param.Name;
			var nodeDevice = GetDeviceByDeviceID(nodeDeviceId);
			// GetDescriptionByDevice needs a Device element, so the reference must resolve through
			// GetDeviceByDeviceID first.
			var nodeDescription = GetDescriptionByDevice(nodeDevice);
			if (nodeDescription != null)
			{
				var descAttr = nodeDescription.Attributes.GetNamedItem(parameterName);
				if (bUpdate)
				{
					if (descAttr != null)
					{
						descAttr.Value = param.XmlValue;
					}
					else
					{
						descAttr = _xmlDocRoot.CreateAttribute(parameterName);
						descAttr.Value = param.XmlValue;
						// The attribute is created through the catalog document, so it can only be
						// attached when the description belongs to _xmlDocRoot.
						nodeDescription.Attributes.Append(descAttr as XmlAttribute);
					}
				}
				else
				{
					if (descAttr != null)
					{
						// When reading, a missing attribute leaves the parameter unchanged.
						param.StrValue = descAttr.Value;
						return;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Knoten der EndDeviceData zurück
		/// </summary>
		/// <param name="device">ein DeviceIdknoten aus dem xmlDoc</param>
		/// <returns>XmlNode</returns>
		public XmlNode GetEndDeviceData(XmlNode device)
		{
            // The query is relative, so device has to be the Device element itself, not a
            // reference to it.
            return device.SelectSingleNode(C_XPathEndDeviceData);
		}
		#endregion private methods ------------------------------------------

		#region protected methods ---------------------------------------------

		public void ShowParserError()
		{
			// Shows the report modally, so the calling load or validation does not continue until
			// the dialog is closed.
			var oParserResult = new frmParserResult();
			oParserResult.ErrorReport = ParseResult;
			oParserResult.ShowDialog();
		}

        /// <summary>
        /// Copies a device into the catalog and adds it under the first Devices element of the
        /// catalog document.
        /// </summary>
        protected void SaveDevice(XmlNode nodeDevice)
        {
            // imports node, save new created device in catalog
            var NewNode = ImportNodeToCatalog(nodeDevice);

            // set attributes of members of the device type to constant
            var ndlTypes = NewNode.SelectSingleNode(C_XPathEndDeviceData);
            if (ndlTypes != null)
            {
                foreach (XmlNode node in ndlTypes.ChildNodes)
                {
                    // Every child of the data element gets an isConst attribute. It is "false"
                    // only for Length and "true" for every other parameter, and an existing
                    // attribute is overwritten.
                    XmlNode NewAttribute = node.Attributes.GetNamedItem(C_isConst);
                    if (NewAttribute == null)
                    {
                        NewAttribute = node.OwnerDocument.CreateAttribute(C_isConst);
                        node.Attributes.Append(NewAttribute as XmlAttribute);
                    }
                    NewAttribute.Value = (node.Name == C_Length) ? "false" : "true"; 
                }
            }

            // insert node into device configuration
            AppendNode("//Devices", NewNode);
        }

        public XmlNode ImportNodeToCatalog(XmlNode node)
        {
            // A node from another document must be imported before it can be inserted. A node
            // already in the catalog is deep-cloned instead, so the original stays where it is and
            // the caller always receives a new copy owned by Document.
            if (node.OwnerDocument != Document)
            {
                return Document.ImportNode(node, true);
            }
            return node.CloneNode(true);
        }

        protected static void AppendNode(string strXPath, XmlNode nodeNew)
        {
            // The XPath is evaluated against the new node's owner document. After
            // ImportNodeToCatalog that is the catalog, and the node is added as the last child of
            // the first match.
            XmlNode myXmlNode = nodeNew.OwnerDocument.SelectSingleNode(strXPath);
            myXmlNode.AppendChild(nodeNew);
        }

        protected void SaveImageList(XmlNode nodeImgList)
        {
            // imports node, save new created imagelist in catalog
            var NewNode = ImportNodeToCatalog(nodeImgList);
            // ImportNodeToCatalog is followed by an append under the first ImageLists element. The
            // indexOffset values are not recalculated here.
            if (NewNode != null) 
            {
                // insert node in devices configuration
                AppendNode("//ImageLists", NewNode);
            }
        }

        #endregion protected methods ------------------------------------------
    }
}
