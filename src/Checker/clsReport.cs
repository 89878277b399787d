/*
 * Builds the RTF text of the check report by filling placeholder templates from the Report
 * resources. The content comes from project data, the checkers' results and a walk over the
 * checked device tree. CreateReport joins the sections in a fixed order: title, project
 * parameters, checker summary, device totals and device list, cable list, then per-checker
 * details, and inserts the whole into the body template. Most text taken from data goes through
 * RtfFilter, which escapes bytes above 'z' and turns CR into line commands. The device and cable
 * sections walk the tree in the same order, and the device walk fills the totals that are printed
 * ahead of the list.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;

using SegPlan.Data;
using SegPlan.Resources;
using SegPlan.Document;


namespace SegPlan.Checker
{
	public sealed class clsReport
	{
		#region private members, values and constants

        public const int C_MAX_TAG_LENGTH = 22;
        /// <summary>
        /// Ends the current paragraph and adds an empty one; it is appended after each section that
        /// produced text.
        /// </summary>
        public const string C_LineBreak = @"\pard\par ";
        /// <summary>
        /// Public placeholders usable by checkers that build their own RtfReport text;
        /// doCheckerResultDetails replaces $(tableHeader) in such text with the checker name.
        /// </summary>
        public const string C_Var_Tag = "$(Tag)";
        public const string C_Var_TableHeader = "$(tableHeader)";
        public const string C_Var_TableSubHeader = "$(tableSubHeader)";
        public const string C_Var_StdBody = "$(stdBody)";

        /// <summary>
        /// What RtfFilter writes for a CR byte.
        /// </summary>
        private const string C_NewLine = @"\line ";
        private const string C_Var_Name = "$(Name)";
        private const string C_Var_Value = "$(Value)";
        private const string C_Var_Description = "$(Description)";
        private const string C_Var_DeviceType = "$(DeviceType)";
        private const string C_Var_txtRed = "$(txtRed)";
        private const string C_Var_Body = "$(body)";
        private const string C_Var_Header = "$(header)";
        private const string C_Var_Title = "$(title)";
        private const string C_Var_SmallTableHeader = "$(smallTableHeader)";
        private const string C_LengthUnit = "m";

        #region Fields

        private clsCheckerData _checkerData;
        /// <summary>
        /// Checkers whose Description, Result and RtfReport feed the summary and details sections;
        /// each element is cast to ICheckerClass.
        /// </summary>
        private readonly ArrayList _checkers;
        /// <summary>
        /// Device counts keyed by device description text, and summed cable lengths keyed by cable
        /// description. Both lists are recreated by doDeviceData() before each device walk, and
        /// SortedList keeps them ordered by key.
        /// </summary>
        private SortedList _devSummary;
        private SortedList _cableSummary;

        #endregion

        #endregion

        /// <summary>
        /// Only stores the references; nothing is built until CreateReport.
        /// </summary>
        public clsReport(clsCheckerData CheckerData, ArrayList Checkers)
		{
            _checkerData = CheckerData;
            _checkers = Checkers;
        }

        #region public members

        #region Methods

        /// <summary>
        /// Returns an empty string when no checker data is set. Because _checkerData is cleared at
        /// the end, a second call on the same instance also returns an empty string.
        /// </summary>
        public string CreateReport()
        {
            string result = "";
            string body = "";

            if (_checkerData != null)
            {
                body += doTitle();
                body += doProjectData();
                body += doCheckerResults();
                // The device and cable sections need a tree to walk and are left out when there is
                // no root object.
                if (_checkerData.RootObject != null)
                    body += doDeviceData();
                if (_checkerData.RootObject != null)
                    body += doCableData();
                body += doCheckerResultDetails();

                result = Report.RTF_body;
                result = result.Replace(C_Var_Body, body);
                _checkerData = null;
            }
            return result;
        }

        /// <summary>
        /// Maps a result to its resource text. Every value other than success, failed and disabled,
        /// including crSkipped, gets the skipped text.
        /// </summary>
        private static string doGetChkResString(enumCheckerResult res)
        {
            switch (res)
            {
                case enumCheckerResult.crSuccess:
                    return RtfFilter(RtfFilter(Report.Success));
                case enumCheckerResult.crFailed:
                    return RtfFilter(RtfFilter(Report.Failed));
                case enumCheckerResult.crDisabled:
                    return RtfFilter(RtfFilter(Report.Disabled));
                default:
                    return RtfFilter(RtfFilter(Report.Skipped));
            }
        }

        #endregion Methods

        #region Funktions

        /// <summary>
        /// Converts text to code page 1252 and writes a byte above 'z' as \' followed by its two hex
        /// digits. Control bytes are dropped, except CR, which becomes \line. Returns empty for null.
        /// </summary>
        public static string RtfFilter(string inText)
        {
            string result = string.Empty;

            if (inText == null) return string.Empty;

            Encoding enc = Encoding.GetEncoding(1252);
            Encoding unic = Encoding.Unicode;
            Byte[] unicode_text = unic.GetBytes(inText);
            Byte[] ascii_text = Encoding.Convert(unic, enc, unicode_text);

            int len = ascii_text.GetUpperBound(0);
            // The loop reads the byte at idx but appends inText[idx], pairing each byte with the
            // character at the same index.
            for (int idx = ascii_text.GetLowerBound(0); idx <= len; idx++)
            {
                byte zeichen = ascii_text[idx];
                // Bytes above 'z' include '{', '|', '}', '~' and all of 128-255. For example, 'ä'
                // (0xE4) becomes \'e4 and '{' becomes \'7b. Bytes from 26 up to 'z' are copied as
                // the original character.
                if (zeichen > (byte)'z')
                {
                    result += "\\'" + zeichen.ToString("x2");
                }
                else if (zeichen > (byte)25)
                    result += inText[idx];
                else if (zeichen == (byte)13)
                    result += C_NewLine;
                else
                    continue;
            }
            return result;
        }

        #region internal functions

        /// <summary>
        /// Returns one row for an error of type Error and an empty string for any other type. An
        /// empty template falls back to the red-text template wrapped around the property row, the
        /// same one CreateErrorTable builds. The Description placeholder is always cleared.
        /// </summary>
        public static string CreateErrorLine(string tag, clsXmlErrorDesc err, string template)
        {
            if (err.Type == enumErrorType.Error)
            {
                if (template.Length == 0)
                {
                    template = Report.RTF_txtRed;
                    template = template.Replace(C_Var_txtRed, Report.RTF_property2);
                }
                string s = template.Replace(C_Var_Name, RtfFilter(tag));
                s = s.Replace(C_Var_Value, RtfFilter(err.Description.Text));
                return s.Replace(C_Var_Description, string.Empty);
            }
            return "";
        }

        /// <summary>
        /// Collects error rows for Obj and everything below it, depth first: cable errors, then
        /// device errors, then each spur's subtree, then each out's subtree. Each level builds the
        /// red row template and passes it to CreateErrorLine.
        /// </summary>
        public static string CreateErrorTable(clsCheckObj Obj)
        {
            string result = string.Empty;

            //---- Setting Template
            string template = Report.RTF_txtRed;
            template = template.Replace(C_Var_txtRed, Report.RTF_property2);

            if (Obj.Cable != null)
                foreach (clsXmlErrorDesc err in Obj.Cable.Errors)
                    result += CreateErrorLine(Obj.Cable.Tag.Value, err, template);
            if (Obj.Device != null)
                foreach (clsXmlErrorDesc err in Obj.Device.Errors)
                    result += CreateErrorLine(Obj.Device.Tag.Value, err, template);

            foreach (clsCheckObj Out in Obj.Spurs)
                result += CreateErrorTable(Out);
            foreach (clsCheckObj Out in Obj.Outs)
                result += CreateErrorTable(Out);
            return result;
        }

        #endregion internal functions

        #region Functions for the Report due to checkresults

        /// <summary>
        /// Adds a title from ProjectName and a body paragraph from ProjectDesc, each only when its
        /// value is non-empty; the trailing line break is added only if one of them produced text.
        /// </summary>
        private string doTitle()
        {
            string result = string.Empty;
            clsStdParameter prjName = _checkerData.ProjectDescription["ProjectName"];
            if (prjName.StrValue.Length > 0)
            {
                string s = Report.RTF_title.Replace(C_Var_Title, RtfFilter(prjName.StrValue));
                result += s;
            }

            prjName = _checkerData.ProjectDescription["ProjectDesc"];
            if (prjName.StrValue.Length > 0)
            {
                string s = Report.RTF_stdBody.Replace(C_Var_StdBody, RtfFilter(prjName.StrValue));
                result += s;
            }

            if (result.Length > 0)
                result += C_LineBreak;
            return result;
        }

        /// <summary>
        /// Writes a header, a double rule, then one property row per project parameter in
        /// collection order. The value cell is StrValue followed directly by Unit.
        /// </summary>
        private string doProjectData()
        {
            string template = Report.RTF_header;
            string headerText = RtfFilter(Report.ProjectParameters);
            string s = template.Replace(C_Var_Header, headerText);
            s += Report.RTF_doubleLine;

            template = Report.RTF_property;
            foreach (clsStdParameter param in _checkerData.ProjectParams)
            {
                // Parameter descriptions are inserted without RtfFilter, so they go in as they are.
                headerText = template.Replace(C_Var_Name, param.Description.Text);
                headerText = headerText.Replace(C_Var_Value, RtfFilter(param.StrValue + param.Unit));
                s += headerText.Replace(C_Var_Description, "");
            }

            if (s.Length > 0)
                s += C_LineBreak;
            return s;
        }

        /// <summary>
        /// Writes one summary row per checker, in _checkers order; only a crFailed result is
        /// wrapped in the red-text template.
        /// </summary>
        private string doCheckerResults()
        {
            string template = Report.RTF_header;
            string headerText = RtfFilter(Report.CheckerResults);
            string s = template.Replace(C_Var_Header, headerText);
            s += Report.RTF_doubleLine;

            template = Report.RTF_smallTableHeader;
            headerText = RtfFilter(Report.CheckerSummary);
            s += template.Replace(C_Var_SmallTableHeader, headerText);

            template = Report.RTF_smallTableLine;
            foreach (ICheckerClass cls in _checkers)
            {
                string checkerName = RtfFilter(cls.Description);
                string result = doGetChkResString(cls.Result);
                headerText = template.Replace(C_Var_Name, checkerName);
                if (cls.Result == enumCheckerResult.crFailed)
                    result = Report.RTF_txtRed.Replace(C_Var_txtRed, result);
                s += headerText.Replace(C_Var_Value, result);
            }

            if (s.Length > 0)
                s += C_LineBreak;
            return s;
        }

        /// <summary>
        /// Only checkers with a non-empty RtfReport get a details block; the handheld checkers
        /// return an empty string and so never appear here.
        /// </summary>
        private string doCheckerResultDetails()
        {
            string template = Report.RTF_header;
            string headerText = RtfFilter(Report.CheckerResultDetails);
            string s = template.Replace(C_Var_Header, headerText);
            s += Report.RTF_doubleLine;
            foreach (ICheckerClass cls in _checkers)
            {
                string cncl = cls.RtfReport;
                if (cncl.Length > 0)
                {
                    string checkerName = RtfFilter(cls.Description);
                    cncl = cncl.Replace(C_Var_TableHeader, checkerName);
                    s += cncl + C_LineBreak;
                }
            }

            if (s.Length > 0)
                s += C_LineBreak;
            return s;
        }

        /// <summary>
        /// Writes one device block. As a side effect it counts the device and adds its incoming
        /// cable's length to the totals, so _devSummary and _cableSummary must already exist from
        /// doDeviceData(). Every call counts again.
        /// </summary>
        private string doOutDeviceData(clsCheckObj Obj)
        {
            string res = string.Empty;

            //---- Collecting device summary
            if (_devSummary.ContainsKey(Obj.Device.Description.Text))
                _devSummary[Obj.Device.Description.Text] = (int)_devSummary[Obj.Device.Description.Text] + 1;
            else
                _devSummary.Add(Obj.Device.Description.Text, 1);

            //---- Collecting cable summary
            if (Obj.Cable != null)
            {
                // A master with its redundant-connection flag set adds the cable length twice, so
                // 12.5 becomes 25.0 in the cable total.
                double cnxcomp = Obj.Cable.Length.ValueScaled;

                //Additional cable length if redundant connections are used
                if (Obj.Device.Type == enumDeviceType.dtMaster && 
                    ((clsDevMaster)Obj.Device).RedundantConnectionFlag == true)
                    cnxcomp = cnxcomp + cnxcomp;

                if (_cableSummary.ContainsKey(Obj.Cable.Description.Text))
                    _cableSummary[Obj.Cable.Description.Text] = cnxcomp + (double)_cableSummary[Obj.Cable.Description.Text];
                else
                    _cableSummary.Add(Obj.Cable.Description.Text, cnxcomp);
            }

            string template = Report.RTF_devTableHeader;
            string s = template.Replace(C_Var_Tag, RtfFilter(Obj.Device.Tag.Value));
            res += s.Replace(C_Var_DeviceType, RtfFilter(Obj.Device.Description.Text));
            // The tag description goes in without RtfFilter, as do the device parameter names and
            // values written below.
            s = Obj.Device.TagDesc.Value;
            if (s.Length > 0)
            {
                template = Report.RTF_stdBody;
                res += template.Replace(C_Var_StdBody, s);
            }

            template = Report.RTF_tableSubHeader;
            s = Report.DeviceParameters;
            res += template.Replace(C_Var_TableSubHeader, RtfFilter(s));

            template = Report.RTF_property;
            foreach (clsStdParameter param in Obj.Device.DeviceData)
                if (param.IsVisible == true)
                {
                    s = template.Replace(C_Var_Name, param.Description.Text);
                    s = s.Replace(C_Var_Value, param.StrValue + param.Unit);
                    res += s.Replace(C_Var_Description, string.Empty);
                }

            // The errors block appears only when the collection's ErrorLevel is Error; it then
            // lists every entry, with its help text in the description column.
            if (Obj.Device.Errors.ErrorLevel == enumErrorType.Error)
            {
                template = Report.RTF_tableSubHeader;
                res += template.Replace(C_Var_TableSubHeader, RtfFilter(Report.DeviceErrors));
                template = Report.RTF_error;
                foreach (clsXmlErrorDesc err in Obj.Device.Errors)
                {
                    s = template.Replace(C_Var_Name, err.Description.Text);
                    res += s.Replace(C_Var_Description, err.Description.Help);
                }
            }

            template = Report.RTF_tableSubHeader;
            s = Report.Connections;
            res += template.Replace(C_Var_TableSubHeader, RtfFilter(s));
            template = Report.RTF_connection;

            // The input row appears only when there is an upstream object. If the input connector
            // is a spur output, the label names that connector through the InputAt text; otherwise
            // the plain Input label is used. The value is always the upstream device's tag.
            if (Obj.In != null)
            {
                if (Obj.InputConnector.IsSpurOut())
                {
                    s = RtfFilter(Report.InputAt);
                    s = s.Replace(C_Var_Value, Obj.InputConnector.Description.Text);
                    s = template.Replace(C_Var_Name, s);
                }
                else
                {
                    s = template.Replace(C_Var_Name, RtfFilter(Report.Input));
                }
                s = s.Replace(C_Var_Value, RtfFilter(Obj.In.Device.Tag.Value));
                res += s.Replace(C_Var_Description, "");
            }

            foreach (clsCheckObj Out in Obj.Outs)
            {
                s = template.Replace(C_Var_Name, RtfFilter(Report.Output));
                s = s.Replace(C_Var_Value, RtfFilter(Out.Device.Tag.Value));
                res += s.Replace(C_Var_Description, "");
            }
            // Each spur row is labelled with the description of the connector the spur uses on
            // this device.
            foreach (clsCheckObj Out in Obj.Spurs)
            {
                s = template.Replace(C_Var_Name, RtfFilter(Out.ConnectorAtInputDevice.Description.Text));
                s = s.Replace(C_Var_Value, RtfFilter(Out.Device.Tag.Value));
                res += s.Replace(C_Var_Description, "");
            }
            if (res.Length > 0)
                res += C_LineBreak;
            return res;
        }

        /// <summary>
        /// Lists spurs first, then the in-side chain through doDeviceDataLeft and the out-side
        /// chain. The order comes from the in and out connections of the element in the checked
        /// project.
        /// </summary>
        private string doDeviceData(clsCheckObj Obj)
        {
            string res = "";
            bool bHasOut = false, bHasIn = false;
            foreach (clsCheckObj Out in Obj.Spurs)
            {
                res += doOutDeviceData(Out);
            }
            // The segment element's in and out connections choose the layout. Without an element,
            // or with neither side connected, only the spurs are listed and Obj itself is not.
            clsSegElement elem = _checkerData.ProjectData.Segment[Obj.Key];
            if(elem != null)
            {
                if(elem.Device.HasInConnected)
                    bHasIn = true;
                if(elem.Device.HasOutConnected)
                    bHasOut = true;
            }
            // With an in connection, Outs[0] is treated as the in-side chain and listed farthest
            // first, then Obj, then the outs from index 1. Example with both sides connected, Outs
            // [A, B] and A.Outs [A1]: Obj's spurs, A1, A, Obj, then B and its subtree.
            if(bHasIn)
            {
                res += doDeviceDataLeft(Obj, true);
                res += doOutDeviceData(Obj);
            }
            if(bHasIn && bHasOut)
                res += doDeviceDataRight(Obj, true, false);
            else if(bHasOut)
            {
                // With only an out connection, Obj comes first and all its outs from index 0
                // follow.
                res += doOutDeviceData(Obj);
                res += doDeviceDataRight(Obj, true, true);
            }
            return res;
		}

        /// <summary>
        /// Recurses into Outs[0] before listing the current object, so the farthest object of the
        /// chain comes out first. Each listed object is followed by its spurs' subtrees through
        /// doDeviceDataRight. Only the first out is followed at each level.
        /// </summary>
        private string doDeviceDataLeft(clsCheckObj Obj, bool bIgnoreFirstElement)
        {
            string res = "";

            if (Obj.Outs.Count > 0)
                res += doDeviceDataLeft(Obj.Outs[0], false);
            if (bIgnoreFirstElement == false)
            {
                res += doOutDeviceData(Obj);
                foreach (clsCheckObj Out in Obj.Spurs)
                {
                    res += doDeviceDataRight(Out, false, false);
                }
            }
            return res;
        }

        /// <summary>
        /// Lists the object, then its spurs' subtrees, then its outs' subtrees in index order. When
        /// the first element is skipped, bRightOnly chooses where the outs start: true starts at
        /// index 0, false starts at 1 and leaves out Outs[0], which doDeviceDataLeft already
        /// listed.
        /// </summary>
        private string doDeviceDataRight(clsCheckObj Obj, bool bIgnoreFirstElement, bool bRightOnly)
        {
            string res = string.Empty;
            int i = 0;
            if (bIgnoreFirstElement == false)
            {
                res += doOutDeviceData(Obj);
                foreach (clsCheckObj Out in Obj.Spurs)
                {
                    res += doDeviceDataRight(Out, false, false);
                }
            }
            else
                i = bRightOnly ? 0 : 1;
            for (; i < Obj.Outs.Count ; ++i)
            {
                clsCheckObj Out = Obj.Outs[i];
                res += doDeviceDataRight(Out, false, false);
            }
            return res;
        }

        /// <summary>
        /// The device list is built into s first because that walk fills the totals. The totals are
        /// written into result before s is appended, so the report shows the summaries above the
        /// list.
        /// </summary>
        private string doDeviceData()
        {
            string result = string.Empty;

            _devSummary = new SortedList();
            _cableSummary = new SortedList();

            string template = Report.RTF_header;
            string s = template.Replace(C_Var_Header, RtfFilter(Report.DeviceList));
            s += Report.RTF_doubleLine;
            s += doDeviceData(_checkerData.RootObject);

            // device summary
            template = Report.RTF_header;
            result += template.Replace(C_Var_Header, RtfFilter(Report.DeviceSummary));
            result += Report.RTF_doubleLine;

            template = Report.RTF_smallTableHeader;
            string headerText = Report.Devices;
            result += template.Replace(C_Var_SmallTableHeader, RtfFilter(headerText));

            template = Report.RTF_smallTableLine;
            // The counts are boxed ints, so each device row shows a plain whole number.
            foreach (DictionaryEntry entry in _devSummary)
            {
                headerText = template.Replace(C_Var_Name, RtfFilter(entry.Key.ToString()));
                result += headerText.Replace(C_Var_Value, RtfFilter(entry.Value.ToString()));
            }
            result += C_LineBreak;

            template = Report.RTF_smallTableHeader;
            headerText = Report.Cables;
            result += template.Replace(C_Var_SmallTableHeader, RtfFilter(headerText));

            template = Report.RTF_smallTableLine;
            // Each summed length is put into a clsParamDouble set to unit m and format 0.0, and
            // its StrValue followed by its Unit is written.
            foreach (DictionaryEntry entry in _cableSummary)
            {
                clsParamDouble param = new clsParamDouble();
                param.setUnit(C_LengthUnit);
                param.setFormat("0.0");
                param.ValuePlain = (double)entry.Value;
                headerText = template.Replace(C_Var_Name, RtfFilter(entry.Key.ToString()));

                result += headerText.Replace(C_Var_Value, RtfFilter( param.StrValue + param.Unit));
            }
            result += C_LineBreak;
            result += s;

            if (result.Length > 0)
                result += C_LineBreak;
            return result;
        }

		#endregion Methods

        #region CableData

        /// <summary>
        /// Describes the cable stored on Obj, the one leading into it, with Obj2 as the object at
        /// the other end; an object without a cable produces nothing. Each end is named by its
        /// device tag, or by its key when it has no device, and the two names are joined by '-' in
        /// the subheader.
        /// </summary>
        private static string doOutCableData(clsCheckObj Obj, clsCheckObj Obj2)
        {
            string result = string.Empty;
            if (Obj.Cable != null)
            {
                string template = Report.RTF_tableSubHeader;
                string headerText = RtfFilter(Report.CableParameters);
                string fromName = Obj2.Device != null ? Obj2.Device.Tag.Value : Obj2.Key;
                string toName = Obj.Device != null ? Obj.Device.Tag.Value : Obj.Key;
                result = result +
                         template.Replace(C_Var_TableSubHeader, headerText + ": " + fromName + "-" + toName);
                template = Report.RTF_property;

                foreach (clsStdParameter param in Obj.Cable.DeviceData)
                    if (param.IsVisible == true)
                    {
                        headerText = template.Replace(C_Var_Name, param.Description.Text);
                        headerText = headerText.Replace(C_Var_Value, param.StrValue + param.Unit);
                        result += headerText.Replace(C_Var_Description, "");
                    }

                // Cable errors are listed by their text only, with the description column cleared;
                // unlike device errors, no help text is shown.
                if (Obj.Cable.Errors.ErrorLevel == enumErrorType.Error)
                {
                    template = Report.RTF_tableSubHeader;
                    headerText = Report.CableErrors;
                    result += template.Replace(C_Var_TableSubHeader, RtfFilter(headerText));
                    template = Report.RTF_error;
                    foreach (clsXmlErrorDesc err in Obj.Cable.Errors)
                    {
                        headerText = template.Replace(C_Var_Name, err.Description.Text);
                        result += headerText.Replace(C_Var_Description, "");
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Follows the same order as doDeviceData(Obj), so each cable appears where the object it
        /// leads into appears in the device list, paired with that object's In.
        /// </summary>
        private string doCableData(clsCheckObj Obj)
        {
            string res = "";
            bool bHasOut = false, bHasIn = false;

            foreach (clsCheckObj Out in Obj.Spurs)
            {
                res += doOutCableData(Out, Obj);
            }
            clsSegElement elem = _checkerData.ProjectData.Segment[Obj.Key];
            if(elem != null)
            {
                if(elem.Device.HasInConnected)
                    bHasIn = true;
                if(elem.Device.HasOutConnected)
                    bHasOut = true;
            }
            if(bHasIn)
            {
                res += doCableDataLeft(Obj, true);
                res += doOutCableData(Obj, Obj.In);
            }
            if(bHasIn && bHasOut)
                res += doCableDataRight(Obj, true, false);
            else if(bHasOut)
            {
                res += doOutCableData(Obj, Obj.In);
                res += doCableDataRight(Obj, true, true);
            }
            return res;
		}

        /// <summary>
        /// Same chain walk as doDeviceDataLeft: Outs[0] first, then the object's own cable, then
        /// its spurs.
        /// </summary>
        private static string doCableDataLeft(clsCheckObj Obj, bool bIgnoreFirstElement)
        {
            string res = "";

            if (Obj.Outs.Count > 0)
                res += doCableDataLeft(Obj.Outs[0], false);
            if (bIgnoreFirstElement == false)
            {
                res += doOutCableData(Obj, Obj.In);
                foreach (clsCheckObj Out in Obj.Spurs)
                {
                    res += doCableDataRight(Out, false, false);
                }
            }
            return res;
        }

        /// <summary>
        /// Same walk as doDeviceDataRight, with the same meaning of bIgnoreFirstElement and
        /// bRightOnly.
        /// </summary>
        private static string doCableDataRight(clsCheckObj Obj, bool bIgnoreFirstElement, bool bRightOnly)
        {
            string res = "";
            int i = 0;
            if (bIgnoreFirstElement == false)
            {
                res += doOutCableData(Obj, Obj.In);
                foreach (clsCheckObj Out in Obj.Spurs)
                {
                    res += doCableDataRight(Out, false, false);
                }
            }
            else
                i = bRightOnly ? 0 : 1;
            for (; i < Obj.Outs.Count; ++i)
            {
                clsCheckObj Out = Obj.Outs[i];
                res += doCableDataRight(Out, false, false);
            }
            return res;
        }

        /// <summary>
        /// The cable list starts from the root object; CreateReport calls this only when a root
        /// exists.
        /// </summary>
        private string doCableData()
        {
            string template = Report.RTF_header;
            string s = template.Replace(C_Var_Header, RtfFilter(Report.CableList));
            s += Report.RTF_doubleLine;
            s += doCableData(_checkerData.RootObject);

            if (s.Length > 0)
                s += C_LineBreak;
            return s;
        }

        #endregion CableData

        #endregion Functions

        #endregion public members
    }
}
