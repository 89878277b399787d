using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Specialized;
using SegPlan.Data;
using SegPlan.Resources;
using SegPlan.Document;
using SegPlan.Controls;
using SegPlan;

namespace SegPlan
{
    public static class clsGlobals
    {
        #region Constants
        public const string C_StrLimitationDate = "";
        public const bool C_InternalUse = false;
        public const string C_StrDocNameTemplate = "Untitled";

        public const string C_strXSDSchemaName = "SegPlan.SegPlan.xsd";

        #region CommandIDs
        #region FileMenu
        /// <summary>
        /// Command indexes restart at 0 in each group, so a value only has meaning together with
        /// its menu or toolbar; c_BIdFileNew and c_BIdZoomNormal are both 0.
        /// </summary>
        public const int c_BIdFileNew = 0;
        public const int c_BIdFileOpen = 1;
        public const int c_BIdFileClose = 2;
        public const int c_BIdFileSave = 3;
        public const int c_BIdFileSaveAs = 4;
        public const int c_BIdFileSaveAll = 5;
        public const int c_BIdFilePageSetup = 6;
        public const int c_BIdFilePrintPreview = 7;
        public const int c_BIdFilePrint = 8;
        public const int c_BIdFileExit = 9;
        public const int c_BIdFileExportEditor = 10;
        public const int c_BIdFileExportReport = 11;
        #endregion

        #region ZoomToolbar
        public const int c_BIdZoomNormal = 0;
        public const int c_BIdZoomAll = 1;
        public const int c_BIdZoomIn = 2;
        public const int c_BIdZoomOut = 3;
        public const int c_BIdZoomOpt = 4;
        #endregion

        #region EditToolbar
        public const int c_BIdEditCut = 0;
        public const int c_BIdEditCopy = 1;
        public const int c_BIdEditPaste = 2;
        public const int c_BIdEditDelete = 3;
		public const int c_BIdEditCopyImage = 4;
        #endregion

        #endregion
        #endregion
        #region References
        /// <summary>
        /// Public mutable fields with no initializer: they are null until assigned, and any code
        /// using them must run after that assignment.
        /// </summary>
        static public FrmMain MainFrame;
        static public ctlTreeViewManager TreeViewManager;
        static public ctlPropEditorPanel PropertyEditor;
        static public RichTextBox PropertyEditorHeader;
        static public ctlErrorLog ErrorLog;
        static public ImageList ImagesDocView;
        static public ImageList ImagesFile;
        static public ImageList ImagesEdit;
        static public ImageList ImagesWindow;
        static public ImageList ImagesZoom;
        static public ImageList ImagesHelp;
        static public ImageList ImagesPanel;
        static public ImageList ImagesCheckerIcons;
        static public Bitmap BmpTerminator;
        static public Bitmap BmpResizeButton;
        static public clsXmlErrorDescs ErrorDescs;

        #endregion

        #region Methods
        /// <summary>
        /// Returns an empty string when no document is open. Otherwise it joins the product name,
        /// the open project's name and a fixed suffix with colons, e.g. product P and project
        /// Plant1 give "P:Plant1:doDragFromTree", so the identifier changes with the project.
        /// </summary>
        public static string GetTreeDragIdentifier()
        {
            if (CurrentEditDocument == null) return "";

            return GetProductName() + ":" + CurrentEditDocument.ProjectData.ProjectName + ":doDragFromTree";
        }

        public static void OpenDatasheet(string datasheet)
        {
            // A null name throws inside the try at IndexOfAny and ends in the same message box as
            // a failed start.
            try
            {
                string url;
                // Names without * or ? use the single-datasheet query template; names with a
                // wildcard use the product documentation query instead. Both put the name into the
                // {0} slot.
                if(datasheet.IndexOfAny(new char[] {'*','?'}) == -1) url = @"http://datasheets.example/cgi-bin/db/doci.pl?ShowDataSheetByName={0}&LanId=ENG";
                else url = @"http://datasheets.example/cgi-bin/db/doci.pl?ShowProductDocByName={0}&LanId=ENG";
                url = String.Format(url, datasheet);
                // Process.Start hands the address to the shell, which opens it with the default
                // handler.
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                string msg = String.Format(Strings.DeviceEditor_MsgBox_ErrorOpenDatasheet, datasheet);
                // The localized message is formatted with the datasheet name and followed directly
                // by the exception text; the product name is the caption.
                MessageBox.Show(msg + ex.Message, GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        public static string GetCopyright()
        {
            // The entry assembly must carry the attribute: with none, the returned array is empty
            // and indexing it throws.
            object[] attribs = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), true);
            return ((System.Reflection.AssemblyCopyrightAttribute)attribs[0]).Copyright;
        }

        public static string GetVersion()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
            System.Reflection.AssemblyName name = assembly.GetName();
            Version ver = name.Version;
            return string.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
        }

        public static string GetProductName()
        {
            object[] attribs = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), true);
            // Same lookup pattern as GetCopyright, for the product attribute; this name also feeds
            // drag identifiers and message box captions.
            return ((System.Reflection.AssemblyProductAttribute)attribs[0]).Product;

        }

        public static string GetCompanyName()
        {
            object[] attribs = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), true);
            // Company attribute, read the same way and with the same requirement that the
            // attribute exists.
            return ((System.Reflection.AssemblyCompanyAttribute)attribs[0]).Company;
        }
        #endregion

        #region Application-Resources
        /// <summary>
        /// Values are loaded from a resource manager by LoadGlobalResources, and the getters only
        /// return the stored fields.
        /// </summary>
        public static class Resources
        {
            #region Bitmap-Resources

            /// <summary>
            /// Until LoadGlobalResources runs, the reference and string fields are null, the colors
            /// keep the Black or White set here, the points are at the origin and the alignment
            /// flags are false.
            /// </summary>
            static private Bitmap _splashBitmap = null;
            static private Bitmap _aboutBitmap = null;
            static private Bitmap _reportBitmap = null;
            static private Icon _appIcon = null;
            static private string _documentExtension = null;
            static private string _xmlCfgFileName = null;
            static private string _xmlCfgUserFileName = null;
            static private string _registrySettingsKey = null;
            static private string _manualFilename = null;
            static private string _projectFileLoadFilter = null;
            static private string _projectFileSaveFilter = null;
            static private Color _splashVersionColor = Color.Black;
            static private Font _splashVersionFont = null;
            static private Point _splashVersionPosition = new Point();
            static private bool _splashVersionRightAlligned = false;
            static private Color _splashStateColor = Color.Black;
            static private Font _splashStateFont = null;
            static private Point _splashStatePosition = new Point();
            static private bool _splashStateRightAlligned = false;
            static private Color _splashCopyColor = Color.Black;
            static private Font _splashCopyFont = null;
            static private Point _splashCopyPosition = new Point();
            static private bool _splashCopyRightAlligned = false;
            static private Color _aboutBackcolor = Color.White;
            static private Color _aboutForecolor = Color.Black;

            /// <summary>
            /// Must be called before any getter is used. Each value is read by its key name; the
            /// direct casts throw when a resource exists but holds another type.
            /// </summary>
            public static void LoadGlobalResources(System.Resources.ResourceManager globalResourceManager)
            {
                _splashBitmap = (Bitmap)globalResourceManager.GetObject("Splash");
                _aboutBitmap = (Bitmap)globalResourceManager.GetObject("About");
                _reportBitmap = (Bitmap)globalResourceManager.GetObject("ReportLogo");
                _appIcon = (Icon)globalResourceManager.GetObject("App");
                _documentExtension = globalResourceManager.GetString("DocumentExtension");
                _xmlCfgFileName = globalResourceManager.GetString("ConfigFileName");
                _xmlCfgUserFileName = globalResourceManager.GetString("UserConfigFileName");
                _registrySettingsKey = globalResourceManager.GetString("RegistrySettingsKey");
                _manualFilename = globalResourceManager.GetString("ManualFilename");

                _projectFileLoadFilter = globalResourceManager.GetString("ProjectFileLoadFilter");
                _projectFileSaveFilter = globalResourceManager.GetString("ProjectFileSaveFilter");
                // Color, font, point and flag values are stored as strings and converted by the
                // helper methods below.
                _splashVersionColor = GetColor(globalResourceManager, "SplashVersionColor");
                _splashVersionFont = GetFont(globalResourceManager, "SplashVersionFont");
                _splashVersionPosition = GetPoint(globalResourceManager, "SplashVersionPosition");
                _splashVersionRightAlligned = GetBool(globalResourceManager, "SplashVersionRightAlligned");
                _splashStateColor = GetColor(globalResourceManager, "SplashStateColor");
                _splashStateFont = GetFont(globalResourceManager, "SplashStateFont");
                _splashStatePosition = GetPoint(globalResourceManager, "SplashStatePosition");
                _splashStateRightAlligned = GetBool(globalResourceManager, "SplashStateRightAlligned");
                _splashCopyColor = GetColor(globalResourceManager, "SplashCopyColor");
                _splashCopyFont = GetFont(globalResourceManager, "SplashCopyFont");
                _splashCopyPosition = GetPoint(globalResourceManager, "SplashCopyPosition");
                _splashCopyRightAlligned = GetBool(globalResourceManager, "SplashCopyRightAlligned");
                _aboutForecolor = GetColor(globalResourceManager, "AboutForecolor");
                _aboutBackcolor = GetColor(globalResourceManager, "AboutBackcolor");
            }

            /// <summary>
            /// Application - Splash Bitmap
            /// </summary>
            public static Bitmap SplashBitmap
            {
                get { return _splashBitmap; }
            }

            /// <summary>
            /// Application - About Bitmap
            /// </summary>
            public static Bitmap AboutBitmap
            {
                get { return _aboutBitmap; }
            }

            /// <summary>
            /// Application - Logo for reports
            /// </summary>
            public static Bitmap ReportLogo
            {
                get { return _reportBitmap; }
            }

            /// <summary>
            /// Application - Global Icon
            /// </summary>
            public static Icon AppIcon
            {
                get { return _appIcon; }
            }

            /// <summary>
            /// Application - File Extension for documents
            /// </summary>
            public static string DocumentExtension
            {
                get { return _documentExtension; }
            }

            /// <summary>
            /// Application - XML Config-File Name
            /// </summary>
            public static string XmlCfgFileName
            {
                get { return _xmlCfgFileName; }
            }

            /// <summary>
            /// Application - XML Config-File Name
            /// </summary>
            public static FileInfo XmlCfgUserFileName
            {
                get
                {
                    // A new FileInfo is built on each call; before LoadGlobalResources the stored
                    // name is null and the FileInfo constructor throws.
                    return new FileInfo(_xmlCfgUserFileName);
                }
            }

            /// <summary>
            /// Application - Registry Key for application settings
            /// </summary>
            public static string RegistrySettingsKey
            {
                get { return _registrySettingsKey; }
            }

            /// <summary>
            /// Application - Path to Manual File
            /// </summary>
            public static string ManualFilename
            {
                get { return _manualFilename; }
            }

            public static string ProjectFileLoadFilter
            {
                get { return _projectFileLoadFilter; }
            }

            public static string ProjectFileSaveFilter
            {
                get { return _projectFileSaveFilter; }
            }

            public static Color SplashVersionColor
            {
                get { return _splashVersionColor; }
            }

            public static Font SplashVersionFont
            {
                get { return _splashVersionFont; }
            }

            public static Color SplashStateColor
            {
                get { return _splashStateColor; }
            }

            public static Font SplashStateFont
            {
                get { return _splashStateFont; }
            }

            public static Color SplashCopyColor
            {
                get { return _splashCopyColor; }
            }

            public static Font SplashCopyFont
            {
                get { return _splashCopyFont; }
            }

            public static Point SplashVersionPosition
            {
                get { return _splashVersionPosition; }
            }

            public static Point SplashStatePosition
            {
                get { return _splashStatePosition; }
            }

            public static Point SplashCopyPosition
            {
                get { return _splashCopyPosition; }
            }

            public static bool SplashVersionRightAlligned
            {
                get { return _splashVersionRightAlligned; }
            }

            public static bool SplashStateRightAlligned
            {
                get { return _splashStateRightAlligned; }
            }

            public static bool SplashCopyRightAlligned
            {
                get { return _splashCopyRightAlligned; }
            }

            public static Color AboutBackcolor
            {
                get { return _aboutBackcolor; }
            }

            public static Color AboutForecolor
            {
                get { return _aboutForecolor; }
            }

            #region Helper Methods

            /// <summary>
            /// Uses the framework's Color converter on the invariant form, so names such as "Red"
            /// or component lists such as "255, 0, 0" are accepted.
            /// </summary>
            private static Color GetColor(System.Resources.ResourceManager resManager, string resourceString)
            {
                string colorString = resManager.GetString(resourceString);
                TypeConverter c = TypeDescriptor.GetConverter(typeof(Color));
                return (Color)c.ConvertFromInvariantString(colorString);
            }

            /// <summary>
            /// The Font converter parses the invariant string into a new Font object; the caller
            /// stores that one instance.
            /// </summary>
            private static Font GetFont(System.Resources.ResourceManager resManager, string resourceString)
            {
                string fontString = resManager.GetString(resourceString);
                TypeConverter c = TypeDescriptor.GetConverter(typeof(Font));
                return (Font)c.ConvertFromInvariantString(fontString);
            }

            /// <summary>
            /// An invariant string such as "10, 20" yields Point(10, 20).
            /// </summary>
            private static Point GetPoint(System.Resources.ResourceManager resManager, string resourceString)
            {
                string pointString = resManager.GetString(resourceString);
                TypeConverter c = TypeDescriptor.GetConverter(typeof(Point));
                return (Point)c.ConvertFromInvariantString(pointString);
            }

            private static bool GetBool(System.Resources.ResourceManager resManager, string resourceString)
            {
                // The comparison ignores case: "True" and "TRUE" count as true and any other text
                // as false. A missing key makes GetString return null, and ToLower then throws.
                string boolString = resManager.GetString(resourceString).ToLower();
                return (boolString == "true");
            }

            #endregion

            #endregion
        }
        #endregion

        #region DataBase
        /// <summary>
        /// Readonly fixes only the reference; the dictionary and the converter can still change.
        /// StringDictionary stores keys in lowercase, so lookups ignore case.
        /// </summary>
        static public readonly StringDictionary DictConversionUnit = new StringDictionary();

        static public readonly clsUnitConversion UnitConversion = new clsUnitConversion();
        #endregion

        #region Document-Management
        /// <summary>
        /// Typed as object, so callers must test the actual type before using it.
        /// </summary>
        static public object CurrentEditObject = null;

        static public FrmDocument CurrentEditDocument = null; // Identifies Document where current object is placed.

        /// <summary>
        /// Read by the power distribution checker, which builds its VerboseTextMust explanations
        /// only when this is true.
        /// </summary>
        public static bool VerboseMode = false;

        public enum enumTemperatureUnits { Celsius = 0, Fahrenheit = 1 };
        /// <summary>
        /// Defaults to Celsius and metric; the enums carry explicit values 0 and 1, plus 2 for
        /// System.
        /// </summary>
        public static enumTemperatureUnits TemperatureUnit = enumTemperatureUnits.Celsius;
        public enum enumMeasures { Metric = 0, English = 1, System = 2 }
        public static enumMeasures Measures = enumMeasures.Metric;

        /// <summary>
        /// Indexes into the bitmap strips, the images FrmMain shows for the same commands.
        /// </summary>
        public enum enumImagePanel { impPanelProperties = 1, impErrorPanel = 2 }
        /// <summary>
        /// Index into the edit image strip.
        /// </summary>
        public enum enumImageEdit { impDelete = 3 }
        public enum enumImageFile { impFilePrintPreview = 7, impFilePrint = 8 }
        /// <summary>
        /// Indexes 0 and 1 into the help image strip.
        /// </summary>
        public enum enumImageHelp { impHelpIndex = 0, impHelpDatasheetLink = 1 }
        #endregion
    }

    /// <summary>
    /// The status bar's check icon; CheckedError_Free and CheckedWithErrors are other names for
    /// CheckOk and CheckError.
    /// </summary>
    public enum enumCheckStateIcon
    {
        /// <summary>
        /// Values run from 0 to 3 in this order. The two aliases share the numbers of CheckOk and
        /// CheckError, so a switch cannot list an alias and its original as separate cases.
        /// </summary>
        NoIcon, CheckOk, CheckError, CheckProg,
        CheckedError_Free = CheckOk,
        CheckedWithErrors = CheckError
    }

}
