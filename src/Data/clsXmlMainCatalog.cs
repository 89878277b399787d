/*
 * Holds the one device catalog XML document, loaded from the configured file, and builds the data
 * the user interface takes from it: a device tree, a shortened fieldbus selection tree, a tree
 * icon list and a collection of graphic infos. LoadMainCatalog must run first, because every
 * generate method queries Document. ImportUserCatalog copies the user catalog's device entries
 * into this document, then recalculates image list offsets and validates again. The tree, icon
 * list and graphic infos live in private fields that only the generate methods refill, so they
 * show imported devices only after those methods run again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using SegPlan.DeviceCatalogEditor;


namespace SegPlan.Data
{
	public sealed class clsXmlMainCatalog : clsXmlLoader
	{
		#region singleton pattern
		private static clsXmlMainCatalog _instance=null;
		/// <summary>
		/// The constructor stores itself in _instance, so Instance can discard the result of its
		/// new expression and return the field.
		/// </summary>
		private clsXmlMainCatalog()
		{
			_instance = this;
		}
		public static clsXmlMainCatalog Instance()
		{
			// lazy instanciation
			if(_instance == null)
				new clsXmlMainCatalog();
			return _instance;
		}
		#endregion

		#region Fields

		private readonly ImageList _treeIconList = new ImageList();

		private readonly clsGraphicInfos _graphicInfos = new clsGraphicInfos();
		
		/// <summary>
		/// The root is created once and never replaced. GenerateTreeNode refills its children, and
		/// GetFieldbusSelectionTree copies from it.
		/// </summary>
		private readonly TreeNode _treeNode = new TreeNode("Root");

		#endregion

		#region Properties

		public ImageList DeviceTreeIconList
		{
			get 
			{
				return _treeIconList;
			}
		}

		public TreeNode DeviceTreeNode
		{
			get 
			{
				return _treeNode;
			}
		}

		public clsGraphicInfos GraphicInfos
		{
			get 
			{
				return _graphicInfos;
			}
		}

		#endregion
		
		#region Methods

		public void LoadMainCatalog()
		{
			FileInfo fiOriginal = new FileInfo(clsGlobals.Resources.XmlCfgFileName);

			LoadAndValidateDocument(fiOriginal, "SegPlan.SegPlan.xsd", true);
		}

		/// <summary>
		/// Copies the root and the two levels below it into new nodes, keeping text, image indices
		/// and Tag; anything deeper is left out. In the tree that GenerateTreeNode builds, these
		/// two levels are the fieldbus nodes and their protection group nodes. The copies are new
		/// nodes, so they can be placed in another TreeView while the originals stay where they
		/// are.
		/// </summary>
		public TreeNode GetFieldbusSelectionTree()
		{
			TreeNode nodeRet = null;

			if(_treeNode != null)
			{

				nodeRet = new TreeNode(_treeNode.Text, _treeNode.ImageIndex, _treeNode.SelectedImageIndex);
				foreach(TreeNode nodeFieldbus in _treeNode.Nodes)
				{
					TreeNode newNode = new TreeNode( nodeFieldbus.Text,
												     nodeFieldbus.ImageIndex,	
												     nodeFieldbus.SelectedImageIndex);

					// now remove other endDevices
					foreach(TreeNode nodeDevice in nodeFieldbus.Nodes)
					{
						TreeNode newChildNode = new TreeNode( nodeDevice.Text,	
															  nodeDevice.ImageIndex, 
														      nodeDevice.SelectedImageIndex);
						newChildNode.Tag = nodeDevice.Tag;
						newNode.Nodes.Add(newChildNode);
					}
					newNode.Tag = nodeFieldbus.Tag; 
					nodeRet.Nodes.Add(newNode);
				}
			} 
			return nodeRet;
		}

		/// <summary>
		/// Builds fieldbus, then protection group, then visible device group, then device. In
		/// end-device groups a device can also sit under a manufacturer node, and a template device
		/// can sit in a user devices folder inside that manufacturer node. Descriptions are cached
		/// by device ID, so a device listed in several groups is read only once.
		/// </summary>
		public void GenerateTreeNode()
		{
			// Descriptions already read, by device ID.
			Dictionary<string, clsXmlDescription> deviceDescriptions = new Dictionary<string, clsXmlDescription>();

			// Old children are dropped, so repeated calls rebuild the tree instead of adding to
			// it.
			DeviceTreeNode.Nodes.Clear();
			
			XmlNodeList xmlFieldBusNodes = Document.SelectNodes("*/DeviceTreeRoot/FieldBusTree");

			foreach(XmlNode nodeFieldBus in xmlFieldBusNodes)
			{
				TreeNode nodeFieldBusChild = CreateDeviceTreeNode(nodeFieldBus);
				_treeNode.Nodes.Add(nodeFieldBusChild);

				XmlNodeList xmlProtectionGroupNodes = nodeFieldBus.SelectNodes(C_ProtectionGroupTree);
				foreach(XmlNode nodeProtectionGroup in xmlProtectionGroupNodes)
				{
					TreeNode nodeProtectionGroupChild = CreateDeviceTreeNode(nodeProtectionGroup);
					nodeFieldBusChild.Nodes.Add(nodeProtectionGroupChild);
			
					XmlNodeList xmlDeviceGroupNodes = nodeProtectionGroup.SelectNodes("DeviceGroupTree[@isVisible='true']");
					foreach(XmlNode nodeDeviceGroup in xmlDeviceGroupNodes)
					{
						TreeNode nodeDeviceGroupChild = CreateDeviceTreeNode(nodeDeviceGroup);
						nodeProtectionGroupChild.Nodes.Add(nodeDeviceGroupChild);
						//V1.01.03 - Manufacturer Tree
						XmlNodeList deviceIDNodes = nodeDeviceGroup.SelectNodes("DeviceID[not(@isObsolete='true')]");
						
						//V1.01.03 - Manufacturer Tree
						bool bIsEndDevice = nodeDeviceGroup.Attributes.GetNamedItem(C_deviceGroupType).Value == C_EndDevice;
						
						//V1.01.03 - Unterordner für UserDevices
						bool bAddUserDevicesInSubFolder = System.Xml.XmlConvert.ToBoolean(nodeDeviceGroup.Attributes.GetNamedItem(C_addUserDevicesInSubFolder).Value);
						
						//V1.01.03 - Manufacturer Tree
						SortedList sortedManufacturerTreeNodes = new SortedList();
						
						foreach(XmlNode nodeDeviceID in deviceIDNodes)
						{
							//V1.01.03 - Manufacturer Tree
							TreeNode tnTargetNode = nodeDeviceGroupChild;

							// The cache key is this reference, so two DeviceID entries that name
							// the same device share one description object.
							string strDeviceID = nodeDeviceID.Attributes.GetNamedItem(C_deviceIDRef).Value;
							clsXmlDescription XmlDescription;
							bool bAlreadyLoaded = deviceDescriptions.TryGetValue(strDeviceID, out XmlDescription);
							if(!bAlreadyLoaded)
							{
								XmlDescription = new clsXmlDescription(nodeDeviceID);
								deviceDescriptions[strDeviceID] = XmlDescription;
							}

							string strManufacturer = XmlDescription.Manufacturer;
							TreeNode deviceTreeChildNode = CreateDeviceTreeNode(XmlDescription.Text, nodeDeviceID);

							bool bInsertNode = false;
							// A device whose manufacturer is empty keeps the device group node as
							// its target. Manufacturer nodes are only gathered in the sorted list
							// here and are attached to the group after the loop.
							if(bIsEndDevice)
							{
								XmlNode nodeTemplateRef = nodeDeviceID.Attributes.GetNamedItem(C_templateIDRef);
								bool bIsTemplate = (nodeTemplateRef != null && nodeTemplateRef.Value == C_GenericEndDevice);
								
								//V1.01.03
								if(strManufacturer.Length > 0 && !sortedManufacturerTreeNodes.ContainsKey(strManufacturer))
								{
									TreeNode manufacturerTreeNode = new TreeNode(strManufacturer, 0, 1);
									sortedManufacturerTreeNodes.Add(strManufacturer, manufacturerTreeNode);
									tnTargetNode = manufacturerTreeNode;
								}
								else if(strManufacturer.Length > 0)
								{
									tnTargetNode = (TreeNode)sortedManufacturerTreeNodes[strManufacturer];
								}
								// A template device with an empty manufacturer never gets a folder
								// and lands directly in the device group.
								if(bIsTemplate && strManufacturer.Length > 0)
								{
									//V1.01.03
									if(bAddUserDevicesInSubFolder)
									{
										// The folder is recognised as the first child with a null
										// Tag and the user devices text, so it is created once per
										// manufacturer and always sits at index 0.
										if(tnTargetNode.Nodes.Count > 0 && tnTargetNode.Nodes[0].Tag == null && tnTargetNode.Nodes[0].Text == C_UserDevices)
											tnTargetNode = tnTargetNode.Nodes[0];
										else
										{
											TreeNode tnUserDevices = new TreeNode(C_UserDevices, 0, 1);
											
											tnTargetNode.Nodes.Insert(0, tnUserDevices);
											
											tnTargetNode = tnUserDevices;
										}
									}
								}

								//V1.01.03 - Sorted Manufacturer DevicenNodes! (only standard devices)
								foreach(TreeNode startNode in tnTargetNode.Nodes)
								{
									//Inserts the device alphabetical, only for standard devices!
									if(startNode.Tag != null 
									   && string.Compare(deviceTreeChildNode.Text, startNode.Text) < 0)
									{
										// The device goes in front of the first sibling with a
										// non-null Tag whose text compares greater. Siblings with
										// a null Tag, such as the user devices folder, are passed
										// over. Example: siblings B and D and a new C; C against B
										// is positive, C against D is negative, so C takes D's
										// index.
										tnTargetNode.Nodes.Insert(startNode.Index, deviceTreeChildNode);
										bInsertNode = true;
										break;
									}
								}

								//If not inserted to a specific index,  
								//insert at last position for standard devices and insert all template devices.
								if(bInsertNode == false)
									tnTargetNode.Nodes.Add(deviceTreeChildNode);
							}
							else
							{
								// In groups that are not end-device groups, devices are appended
								// in document order, without manufacturer nodes or sorting.
								tnTargetNode.Nodes.Add(deviceTreeChildNode);
							}
						}
						
						//V1.01.03 - Manufacturer Tree
						int iIndex = 0;
						// SortedList gives the manufacturer nodes in key order. Inserting them at
						// 0, 1, 2 and so on puts them alphabetically above any device that was
						// added directly to the group. Example: Acme and Beta go to indices 0 and
						// 1.
						foreach(TreeNode manufacturerTreeNode in sortedManufacturerTreeNodes.Values)
						{
							nodeDeviceGroupChild.Nodes.Insert(iIndex, manufacturerTreeNode);
							iIndex++;
						}
					}
				}
			}
		}

		/// <summary>
		/// The order matters: merge first, then recalculate offsets over the merged images, then
		/// validate the merged document. Instance() is this same object.
		/// </summary>
		public void ImportUserCatalog()
		{
			UserCatalogLoader userCatalog = UserCatalogLoader.Instance();

			MergeIntoMainCatalog(userCatalog);

			RecalculateImgListOffsets();

			ValidateAgain();

			if(HasErrors)
			{
				Instance().ShowParserError();
			}
		}

		/// <summary>
		/// The images are copied into the existing list instead of swapping the list, so anyone
		/// holding DeviceTreeIconList keeps the same object while its contents change.
		/// </summary>
		public void GenerateTreeImageList()
		{
			ImageList combinedImageList = GetCombinedImageList();
			_treeIconList.Images.Clear();
			for(int i = 0; i < combinedImageList.Images.Count; ++i)
			{
				_treeIconList.Images.Add(combinedImageList.Images[i]);
			}
		}

		public void GenerateGraphicInfoCollection()
		{
			_graphicInfos.Clear();

			XmlNodeList nlGraphics = Document.SelectNodes(C_XPathGraphic);

			foreach(XmlNode nodeGraphic in nlGraphics)
			{
				_graphicInfos.Add(new clsGraphicInfo(nodeGraphic));
			}
		}

		/// <summary>
		/// Each element child of any DeviceTreeRoot in the user document goes to SaveNode, one at a
		/// time.
		/// </summary>
		public void MergeIntoMainCatalog(UserCatalogLoader userCatalog)
		{
			string XPath = "//DeviceTreeRoot/*";
			XmlNodeList nlDeviceIDs = userCatalog.Document.SelectNodes(XPath);

			foreach(XmlNode nodeDeviceID in nlDeviceIDs)
			{
				SaveNode(nodeDeviceID);
			}
		}

		#endregion

		#region private Methods

		/// <summary>
		/// Does nothing if the main catalog already has a Device with the same deviceIDKey, so
		/// importing twice adds no duplicates. Otherwise it copies the DeviceID entries, the Device
		/// and its Description. Unless the device's template is the generic cable, it also copies
		/// the bitmap, the graphic, the image list's bitmap and the image list.
		/// </summary>
		private void SaveNode(XmlNode nodeDeviceID)
		{
			XmlNode nodeTemplateRef = nodeDeviceID.Attributes.GetNamedItem(C_templateIDRef);
			bool bCableDevice = (nodeTemplateRef != null && nodeTemplateRef.Value == C_GenericCable);

			XmlNode nodeDevice = GetDeviceByDeviceID(nodeDeviceID);
			XmlNode nodeDescription;

			string xpath = string.Empty;
			string deviceIDKey = nodeDeviceID.Attributes[C_deviceIDRef].Value;

			xpath += "//Device[@deviceIDKey='";
			xpath += deviceIDKey;
			xpath += "']";

			XmlNode nodeMainCatalogPreExisting = Document.SelectSingleNode(xpath);

			if (nodeMainCatalogPreExisting != null)
			{
				return;
			}

			SaveDeviceID(nodeDeviceID);

			SaveDevice(nodeDevice);

			nodeDescription = GetDescriptionByDevice(nodeDevice);

			nodeDescription = ImportNodeToCatalog(nodeDescription);
			AppendNode("*/Descriptions", nodeDescription);

			if(!bCableDevice)
			{
				nodeDescription = GetBitmapNodeByDevice(nodeDevice);

				nodeDescription = ImportNodeToCatalog(nodeDescription);
				AppendNode("*/Bitmaps", nodeDescription);

				nodeDescription = GetGraphicByDevice(nodeDevice);

				nodeDescription = ImportNodeToCatalog(nodeDescription);
				AppendNode("*/Graphics", nodeDescription);

				// The bitmap ID reference of the image list is looked up in the document that owns
				// that node, not in Document. The bitmap is then imported like the other parts.
				nodeDescription = GetImglistByDeviceID(nodeDeviceID);

				// Get the BitmapID reference.
				XmlNode nodeAttributeBitmapIDRef = nodeDescription.Attributes[C_bmpIDRef];

				// Use the BitmapID reference to get the BitmapID value.
				String xpathBitmapID = string.Format(C_XPathBitmapIDKey, nodeAttributeBitmapIDRef.Value);
				XmlNode nodeBitmap = nodeDescription.OwnerDocument.SelectSingleNode(xpathBitmapID);

				nodeBitmap = ImportNodeToCatalog(nodeBitmap);
				AppendNode("*/Bitmaps", nodeBitmap);

				SaveImageList(nodeDescription);
			}
		}

		/// <summary>
		/// Imports a copy of the DeviceID and reduces it to its ImageIndex child if it has one. A
		/// deep copy is then placed under each destination whose XPath is stored as text in the
		/// source's segment type children.
		/// </summary>
		private void SaveDeviceID(XmlNode nodeDeviceID)
		{
			// These references are read from the source node because the imported copy loses its
			// other children at the next step.
			XmlNodeList nlDestinationSegmentIDRefs = nodeDeviceID.SelectNodes(C_SegmentType);

			XmlNode nodeDeviceIDClone = ImportNodeToCatalog(nodeDeviceID);

			XmlNode nodeImageIndex = nodeDeviceIDClone.SelectSingleNode(C_ImageIndex);
			if (nodeImageIndex != null)
			{
				nodeDeviceIDClone.InnerXml = string.Empty;
				nodeDeviceIDClone.AppendChild(nodeImageIndex);
			}

			foreach(XmlNode nlDestinationSegmentIDRef in nlDestinationSegmentIDRefs)
			{
				XmlNode nodeDestinationSegmentID = Document.SelectSingleNode(nlDestinationSegmentIDRef.InnerText);

				// If the destination ends with an ImageIndex, the copy goes before it, so
				// ImageIndex stays the last child.
				if(nodeDestinationSegmentID.LastChild.Name == C_ImageIndex)
				{
					// Each destination gets its own deep copy, because an XML node can have only
					// one parent.
					nodeDestinationSegmentID.InsertBefore( nodeDeviceIDClone.CloneNode(true), nodeDestinationSegmentID.LastChild); 
				}
				else
					nodeDestinationSegmentID.AppendChild(nodeDeviceIDClone.CloneNode(true)); 
			}
		}

		#endregion
	}
}
