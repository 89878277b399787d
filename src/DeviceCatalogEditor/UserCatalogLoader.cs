/*
 * Manages the user's own device catalog, an XML document kept in the file named by
 * clsGlobals.Resources, through one shared instance. Instance() first upgrades that file on disk
 * with PatchDocument, then loads it, falling back to the template, and recalculates image list
 * offsets. SerializeProjectCatalog copies chosen device entries into a fresh template-based loader
 * and returns its XML text. DeserializeProjectCatalog reads such text, offers the entries not yet
 * present for import and saves the accepted ones to the user file. SaveNodeToUser is their shared
 * step, copying one DeviceID entry with its device, description and, for generic end devices,
 * graphic, bitmaps and image list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using SegPlan.Data;

namespace SegPlan.DeviceCatalogEditor
{
    public sealed class UserCatalogLoader : clsXmlLoader
    {
        /// <summary>
        /// Template name loaded when no usable user file exists, when loading is forced, or by
        /// InitEmptyUserCatalog.
        /// </summary>
        private const string C_strUserCatalogTemplate = "SegPlan.DeviceCatalogEditor.Xml.DeviceTemplate.xml";

        ////single pattern
        private static UserCatalogLoader _instance = null;

        /// <summary>
        /// Private so outside code goes through Instance(); inside the class, extra instances still
        /// serve as scratch documents for serializing, deserializing and patching.
        /// </summary>
        private UserCatalogLoader()
        {

        }

        /// <summary>
        /// Lazily creates the shared loader. The patch step runs before construction so
        /// LoadUserCatalog reads a file already in the 1.1 layout; any exception while reading,
        /// patching or saving is swallowed and loading goes ahead regardless.
        /// </summary>
        public static UserCatalogLoader Instance()
        {
            ///doing the patch first....
            if (_instance == null)
            {
                try
                {
                    FileInfo userCatalog = clsGlobals.Resources.XmlCfgUserFileName;
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, loading does not fetch external DTDs or entities.
                    xmlDoc.XmlResolver = null;
                    if (userCatalog.Exists == true)
                    {
                        xmlDoc.Load(userCatalog.FullName);
                        // Written back only when PatchDocument reports a change, which happens
                        // just for a 1.0 file.
                        if (PatchDocument(xmlDoc))
                        {
                            xmlDoc.Save(userCatalog.FullName);
                        }
                    }
                }
                catch { }
            }

            // On first use, loads the catalog (LoadUserCatalog deals with a file that fails
            // validation) and recomputes offsets; later calls return the cached instance.
            if (_instance == null)
            {
                _instance = new UserCatalogLoader();

                ////loading
                _instance.LoadUserCatalog(false);

                /////recalculate all device
                _instance.RecalculateImgListOffsets();

                return _instance;
            }
            else
            {
                return _instance;
            }
        }

        /// <summary>
        /// Builds a stand-alone catalog holding the listed devices. Each item must carry a
        /// deviceIDRef attribute; the matching DeviceID is looked up in this catalog and copied
        /// into a scratch loader started from the template. The result is the scratch document's
        /// InnerXml, the same form DeserializeProjectCatalog reads from projectData.InnerXml.
        /// </summary>
        public string SerializeProjectCatalog(IEnumerable<XmlNode> list)
        {
            Document.frmProgress progressDlg = new SegPlan.Document.frmProgress();
            progressDlg.SetStateText(DeviceCatalogEditor_Strings.Progress_Save);
            progressDlg.Show();

            UserCatalogLoader tempCatalog = new UserCatalogLoader();
            // true forces the template even when the user file exists, so the scratch catalog does
            // not start from the user file.
            tempCatalog.LoadUserCatalog(true);

            foreach (XmlNode nodeDeviceID in list)
            {
                string strDeviceIDRef = nodeDeviceID.Attributes.GetNamedItem(C_deviceIDRef).Value;
                string xpath = string.Format("*/DeviceTreeRoot/DeviceID[@deviceIDRef='{0}']", strDeviceIDRef);
                // The lookup runs against this loader's Document, not the scratch one.
                XmlNode importNode = Document.SelectSingleNode(xpath);

                // Duplicates in list do no harm: SaveNodeToUser returns early when the DeviceID is
                // already in the scratch document.
                tempCatalog.SaveNodeToUser(importNode);

                /////recalculate all device
                tempCatalog.RecalculateImgListOffsets();
            }

            progressDlg.Close();
            return tempCatalog.Document.InnerXml;
        }

        /// <summary>
        /// Imports devices from serialized catalog XML in three stages: parse and patch it in a
        /// scratch loader, let the user choose among entries whose deviceIDRef is not yet in this
        /// catalog, then copy the checked ones here and save the user file. Any exception closes
        /// the progress window and is shown in a message box instead of being rethrown.
        /// </summary>
        public void DeserializeProjectCatalog(XmlNode projectData)
        {
            ////////the xmlNode is the userCatalog portraying several user device defines
            Hashtable linkHashTable = new Hashtable();

            //////progress
            Document.frmProgress progressDlg = null;

            try
            {
                progressDlg = new SegPlan.Document.frmProgress();
                progressDlg.SetStateText(DeviceCatalogEditor_Strings.Progress_Load);
                progressDlg.Show();

                //////loading the project data to user device catalog
                UserCatalogLoader tempCatalog = new UserCatalogLoader();
                tempCatalog.Document.XmlResolver = null;
                // LoadXml needs a single root element, so projectData's inner content must itself
                // be one whole catalog document.
                tempCatalog.Document.LoadXml(projectData.InnerXml);
                // Upgrades a 1.0 catalog before its entries are compared; the returned bool is
                // ignored because nothing is saved from the scratch document.
                PatchDocument(tempCatalog.Document);
                tempCatalog.RecalculateImgListOffsets();

                XmlNodeList deviceIDGroup =
                    tempCatalog.Document.SelectNodes("*/DeviceTreeRoot/DeviceID");

                ////display selecting form
                frmImport importForm = new SegPlan.DeviceCatalogEditor.frmImport();
                importForm.TreeImportNew.BeginUpdate();
                importForm.TreeImportNew.ImageList = tempCatalog.GetCombinedImageList();

                foreach (XmlNode nodeDeviceID in deviceIDGroup)
                {
                    ////comparing the reference file (Document) with the selected file (importDoc)
                    string strDeviceIDRef = nodeDeviceID.Attributes.GetNamedItem(C_deviceIDRef).Value;
                    string xPath = string.Format(C_XPathDeviceIDKey, strDeviceIDRef);

                    // Only entries missing from this catalog are offered; an existing deviceIDRef
                    // is skipped even if its content differs.
                    if (Document.SelectSingleNode(xPath) == null)
                    {
                        TreeNode TreeNodeDeviceID = tempCatalog.CreateDeviceTreeNode(nodeDeviceID);
                        TreeNodeDeviceID.Checked = true;
                        importForm.TreeImportNew.Nodes.Add(TreeNodeDeviceID);
                        // Maps each tree node back to its XML entry so checked nodes can be
                        // resolved after the dialog; nodes start checked, so accepting unchanged
                        // imports everything new.
                        linkHashTable[TreeNodeDeviceID] = nodeDeviceID;
                    }
                }

                importForm.TreeImportNew.EndUpdate();

                progressDlg.Close();

                // Nothing new: return before the dialog, so no empty selection form is shown.
                if (linkHashTable.Count == 0)
                    return;

                ///////let the user select the item to be added to the user defice catalog
                if (importForm.ShowDialog() != DialogResult.OK) return;

                progressDlg = new SegPlan.Document.frmProgress();
                progressDlg.SetStateText(DeviceCatalogEditor_Strings.Progress_Import);
                progressDlg.Show();
                {
                    bool bValidateRequired = false;

                    /////get the selected data, and add to the user device catalog
                    foreach (TreeNode node in importForm.TreeImportNew.Nodes)
                    {
                        // Only top-level tree nodes are examined, matching the flat way they were
                        // added above.
                        if (node.Checked == true)
                        {
                            ////saving the selecteditem
                            SaveNodeToUser(linkHashTable[node] as XmlNode);
                            bValidateRequired = true;
                        }
                    }

                    // Offsets, validation and the file save run once after all copies, and only if
                    // at least one entry was imported; with nothing checked the user file is not
                    // rewritten.
                    if (bValidateRequired)
                    {
                        //////reorganize the user catalog
                        RecalculateImgListOffsets();
                        ValidateAgain();
                        ///////always save it into file......
                        SaveDocument(clsGlobals.Resources.XmlCfgUserFileName);
                    }
                    progressDlg.Close();
                }
            }
            catch (Exception ex)
            {
                // Both progress windows share this variable, so the one created last is closed
                // here.
                if (progressDlg != null)
                {
                    progressDlg.Close();
                }
                MessageBox.Show(DeviceCatalogEditor_Strings.MessageBox_DeserializeProjectCatalog_Error + ex.Message, DeviceCatalogEditor_Strings.MessageBox_DeserializeProjectCatalog_Error_Title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        ///a user wants to modify the user catalog
        public void SaveUserCatalog()
        {
            SaveDocument(clsGlobals.Resources.XmlCfgUserFileName);
        }

        /// <summary>
        /// Marks the device behind a DeviceID as changed by stamping a fresh GUID into its
        /// modificationID attribute. SetNamedItem replaces an attribute of the same name, so every
        /// call leaves a new value; if no device is found, nothing changes.
        /// </summary>
        public void SetModifyFlag(XmlNode nodeDeviceId)
        {
            XmlNode deviceNode = clsXmlLoader.GetDeviceByDeviceID(nodeDeviceId);
            Guid guid = Guid.NewGuid();
            string strGUID = guid.ToString();
            if (deviceNode != null)
            {
                XmlAttribute modificationID = Document.CreateAttribute(C_modificationID);
                modificationID.Value = strGUID;
                deviceNode.Attributes.SetNamedItem(modificationID);
            }
        }

        /*
         *  the patching scheme
         *  
         *  This patching scheme is quite dated.....
         *  
         *  the file that will recieve the patch is the xml that contains the user custom catalog
         *  
         *
         *  1 how the version checking is done...
         *      xmlDoc.XMLVersion.Version.xx where xx (Major, Minor)
         *  
         */

        //v1.0
        //v1.1
        static private bool PatchDocument(XmlDocument xmlDoc)
        {
            /// the document version....
            /// <XMLVersion>
            /// <Version MainVersion="1" SubVersion="0"/>
            /// </XMLVersion>
            XmlNode XMLVersion = xmlDoc.SelectSingleNode("*/XMLVersion/Version");
            XmlNode attrMainVersion = XMLVersion.Attributes.GetNamedItem("MainVersion");
            XmlNode attrSubVersion = XMLVersion.Attributes.GetNamedItem("SubVersion");

            int iMainVersion = System.Xml.XmlConvert.ToInt32(attrMainVersion.Value);
            int iSubVersion = System.Xml.XmlConvert.ToInt32(attrSubVersion.Value);

            // Only a 1.0 document is patched; any other version returns false untouched. A
            // document lacking the Version node or its attributes throws here, and both callers'
            // catch blocks take that exception.
            if (iMainVersion == 1 && iSubVersion == 0)
            {
                //////v1.1 Patching
                XmlNodeList xmlNodeDeviceIDs =
                    xmlDoc.SelectNodes("*/DeviceTreeRoot/DeviceID[@productDescIDRef]");
                // Drops the product description reference from every DeviceID that has one.
                foreach (XmlNode nodeDeviceID in xmlNodeDeviceIDs)
                {
                    XmlAttribute productDescIDRef = nodeDeviceID.Attributes["productDescIDRef"];
                    nodeDeviceID.Attributes.Remove(productDescIDRef);
                }

                ///some cable device had totally got it wrong....
                XmlNodeList xmlNodeDeviceIDsOfUserCable =
                    xmlDoc.SelectNodes(@"*/DeviceTreeRoot/DeviceID[@templateIDRef='GenericCable']/ImageIndex");

                //////image list....(the user catalog Cable entry)
                foreach (XmlNode imageIndexNode in xmlNodeDeviceIDsOfUserCable)
                {
                    // Points every user GenericCable tree entry at image 0 of imgListUserCable,
                    // the image list imported further down.
                    imageIndexNode.Attributes.GetNamedItem(C_imgListIDRef).Value = "imgListUserCable";
                    imageIndexNode.Attributes.GetNamedItem(C_imgIdx).Value = "0";
                }


                /////<Device imgListIDRef="ilUserCatalog" imgIdx="26" isEndDevice="false" category="user"
                /////    graphicIDRef="gDefUserCable" templateIDRef="GenericCable" mode="2">
                XmlNodeList xmlNodeDeviceOfGenericCable =
                        xmlDoc.SelectNodes(@"*/Devices/Device[@isEndDevice='false' and @category='user']");

                //////graphic.....(the user catalog device block)
                //////old -> <Device imgListIDRef="ilUserCatalog" imgIdx="26" isEndDevice="false" category="user"
                //////            graphicIDRef="gDefUserCable" templateIDRef="GenericCable" mode="2">
                foreach (XmlNode nodeDevice in xmlNodeDeviceOfGenericCable)
                {
                    // The XPath matches every non-end device in the user category, not only
                    // cables, and each gets the gDefUserCable graphic imported below.
                    nodeDevice.Attributes.GetNamedItem(C_graphicIDRef).Value = "gDefUserCable";
                }

                // A scratch loader forced to the template supplies reference copies of the two
                // bitmaps, the cable image list and the cable graphic.
                UserCatalogLoader refUserCatalog = new UserCatalogLoader();
                refUserCatalog.LoadUserCatalog(true);
                {
                    //////v1.2.1 GenericCable, should recreate the image bitmap, imglist, and graphic
                    XmlNode bitmapNode =
                        refUserCatalog.Document.SelectSingleNode("*/Bitmaps/Bitmap[@bmpIDKey='bmpImgListUserCableTemplate']");
                    // ImportNode makes a deep copy owned by xmlDoc, since a node from the template
                    // document cannot be inserted into another document as it is.
                    bitmapNode = xmlDoc.ImportNode(bitmapNode, true);
                    clsXmlLoader.AppendNode("*/Bitmaps", bitmapNode);

                    /////add user device catalog bitmap, as well.
                    bitmapNode =
                        refUserCatalog.Document.SelectSingleNode("*/Bitmaps/Bitmap[@bmpIDKey='bmpImgListUserDevTemplate']");
                    bitmapNode = xmlDoc.ImportNode(bitmapNode, true);
                    clsXmlLoader.AppendNode("*/Bitmaps", bitmapNode);

                    XmlNode importNode =
                        refUserCatalog.Document.SelectSingleNode("*/ImageLists/ImageList[@imgListIDKey='imgListUserCable']");
                    importNode = xmlDoc.ImportNode(importNode, true);
                    clsXmlLoader.AppendNode("*/ImageLists", importNode);

                    importNode =
                    refUserCatalog.Document.SelectSingleNode("*/Graphics/Graphic[@graphicIDKey='gDefUserCable']");
                    importNode = xmlDoc.ImportNode(importNode, true);
                    clsXmlLoader.AppendNode("*/Graphics", importNode);

                    // The version is raised to 1.1 only after every change, and true tells
                    // Instance to save the file.
                    attrMainVersion.Value = "1";
                    attrSubVersion.Value = "1";
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads and validates the template against the same schema name LoadUserCatalog uses.
        /// </summary>
        public void InitEmptyUserCatalog()
        {
            LoadAndValidateDocument(C_strUserCatalogTemplate, "SegPlan.SegPlan.xsd");
        }

        /// <summary>
        /// Uses the user file when it exists and forceLoadingTemplate is false, otherwise the
        /// template. If the user file fails validation, the user is told, the file is renamed aside
        /// and the template is loaded instead.
        /// </summary>
        public void LoadUserCatalog(bool forceLoadingTemplate)
        {
            FileInfo userCatalog = clsGlobals.Resources.XmlCfgUserFileName;

            if (userCatalog.Exists == true && forceLoadingTemplate == false)
            {
                if (LoadAndValidateDocument(userCatalog, "SegPlan.SegPlan.xsd", false) == false)
                {
                    MessageBox.Show(
                        string.Format(DeviceCatalogEditor_Strings.UserCatalog_LoadFailed, clsGlobals.GetProductName())
                        , clsGlobals.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Information);

                    ////rename the original UserCatalog
                    try
                    {
                        // The new name is the current time as yyMMdd_HHmmss followed by
                        // _BrokenUserCatalog.Dat; being relative, it resolves against the
                        // process's current directory. A failed rename is ignored so the template
                        // still loads.
                        userCatalog.MoveTo(DateTime.Now.ToString("yyMMdd_HHmmss") + "_BrokenUserCatalog.Dat");
                    }
                    catch { }

                    LoadAndValidateDocument(C_strUserCatalogTemplate, "SegPlan.SegPlan.xsd");
                }

                return;
            }

            LoadAndValidateDocument(C_strUserCatalogTemplate, "SegPlan.SegPlan.xsd");
        }

        /// <summary>
        /// Copies one DeviceID entry and what it depends on into this loader's Document. The //
        /// XPath searches the whole document, and a match with the same deviceIDRef ends the call
        /// at once, so paired or repeated entries are copied only once.
        /// </summary>
        private void SaveNodeToUser(XmlNode nodeDeviceID)
        {

            //save the selected node to the user xml doc
            string xPath = string.Format(
                "//DeviceID[@deviceIDRef='{0}']", nodeDeviceID.Attributes.GetNamedItem(C_deviceIDRef).Value);
            XmlNode checkNode = Document.SelectSingleNode(xPath);

            ///normal, because of the pairing device link....
            if (checkNode != null) return;

            //save the node of the tree in the user document
            XmlNode importNode = ImportNodeToCatalog(nodeDeviceID);

            clsXmlLoader.AppendNode("*/DeviceTreeRoot", importNode);

            //save the node of the devices in the user document
            XmlNode nodeDevice = clsXmlLoader.GetDeviceByDeviceID(nodeDeviceID);
            // The device node goes through SaveDevice instead of the plain import-and-append used
            // for the tree entry and description.
            SaveDevice(nodeDevice);

            //save the corresponding description in the user document
            importNode = clsXmlLoader.GetDescriptionByDevice(nodeDevice);
            importNode = ImportNodeToCatalog(importNode);
            clsXmlLoader.AppendNode("*/Descriptions", importNode);

            //save the corresponding graphics and bitmaps
            if (nodeDeviceID.Attributes.GetNamedItem(C_templateIDRef).Value == C_GenericEndDevice)
            {
                //save the corresponding graphics and bitmaps
                importNode = clsXmlLoader.GetBitmapNodeByDevice(nodeDevice);
                // Only entries whose templateIDRef equals C_GenericEndDevice get their bitmap,
                // graphic and image list copied; all others stop after the description.
                importNode = ImportNodeToCatalog(importNode);
                clsXmlLoader.AppendNode("*/Bitmaps", importNode);

                importNode = clsXmlLoader.GetGraphicByDevice(nodeDevice);
                importNode = ImportNodeToCatalog(importNode);
                clsXmlLoader.AppendNode("*/Graphics", importNode);

                importNode = clsXmlLoader.GetImglistByDeviceID(nodeDeviceID);
                // The image list names its bitmap through bmpIDRef; that bitmap is looked up in
                // the image list's own document and appended before SaveImageList runs.
                XmlNode bmpIDRefAttr = importNode.Attributes.GetNamedItem(C_bmpIDRef);
                string bitmapXPath = string.Format(C_XPathBitmapIDKey, bmpIDRefAttr.Value);
                XmlNode bitmapNode = importNode.OwnerDocument.SelectSingleNode(bitmapXPath);
                bitmapNode = ImportNodeToCatalog(bitmapNode);
                clsXmlLoader.AppendNode("*/Bitmaps", bitmapNode);
                SaveImageList(importNode);
            }
        }
    }
}
