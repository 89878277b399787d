/*
 * Describes one connector read from an XML node. The base class reads the node's Point children as
 * the connector's outline, and the constructor stores the index, maps the connectorType attribute
 * to an enum value and wraps the descriptionIDRef attribute in a clsXmlDescription. The three
 * Is... predicates classify the connector by ranges of that enum, so they depend on the order in
 * which its members are declared.
 */
using System;
using System.Xml;

namespace SegPlan.Data
{
	public class clsConnectorDesc : clsPointLine
	{
		// Properties
		private readonly clsXmlDescription _desc;
		private readonly int _index;
		private readonly enumConnectorType _connectorType = enumConnectorType.Undefined;

		// Constructors
		public clsConnectorDesc(XmlNode node, int Index) : base(node)
		{
			// The connectorType attribute is required: GetNamedItem returns null when it is
			// absent, and reading Value then throws.
			this._index = Index;
			// connector type
			this._connectorType = StringID2EnumID(node.Attributes.GetNamedItem("connectorType").Value);
			// Xml Description
			this._desc = new clsXmlDescription(node.Attributes.GetNamedItem("descriptionIDRef"));
		}

		public enumConnectorType ConnectorType 
		{
			get 
			{
				return this._connectorType;
			}
		}

		public clsXmlDescription Description 
		{
			get 
			{
				return this._desc;
			}
		}

		public int Index 
		{
			get 
			{
				return this._index;
			}
		}
		//*****************
		//
		public bool IsTruncIn()
		{
			// True for every enum value declared from InMaster through InEndDevice, so a member
			// added inside that range counts as an incoming trunk connector too.
			return (this._connectorType >= enumConnectorType.InMaster && this._connectorType <= enumConnectorType.InEndDevice) ? true : false;
		}

		//*****************
		//
		public bool IsTruncOut()
		{
			// Range test in enum declaration order from OutPowerSupply through OutLPBarrier.
			return (this._connectorType >= enumConnectorType.OutPowerSupply && this._connectorType <= enumConnectorType.OutLPBarrier) ? true : false;
		}

		//*****************
		//
		public bool IsSpurOut()
		{
			// Covers every enum value declared from SpurJunctionBox through MHostPowerSupply,
			// which in the mapping below includes the power-supply entries listed after the spur
			// ones.
			return (this._connectorType >= enumConnectorType.SpurJunctionBox && this._connectorType <= enumConnectorType.MHostPowerSupply) ? true : false;
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so "inmaster" gives Undefined; any unlisted
		/// string, and a null ID, reach the default case.
		/// </summary>
		public static enumConnectorType StringID2EnumID(string ID)
		{
			switch (ID)
			{
				case "InMaster":			return enumConnectorType.InMaster;
				case "InPowerSupply":		return enumConnectorType.InPowerSupply;
				case "InJunctionBox":		return enumConnectorType.InJunctionBox;
				case "InSegmentProtector":	return enumConnectorType.InSegmentProtector;
				case "InFieldBusBarrier":	return enumConnectorType.InFieldBusBarrier;
				case "InTerminator":		return enumConnectorType.InTerminator;
				case "InLPBarrier":			return enumConnectorType.InLPBarrier;
				case "InEndDevice":			return enumConnectorType.InEndDevice;
				case "OutPowerSupply":		return enumConnectorType.OutPowerSupply;
				case "OutJunctionBox":		return enumConnectorType.OutJunctionBox;
				case "OutSegmentProtector":	return enumConnectorType.OutSegmentProtector;
				case "OutFieldBusBarrier":	return enumConnectorType.OutFieldBusBarrier;
				case "OutTerminator":		return enumConnectorType.OutTerminator;
				case "OutLPBarrier":		return enumConnectorType.OutLPBarrier;
				case "SpurJunctionBox":		return enumConnectorType.SpurJunctionBox;
				case "SpurSegmentProtector":return enumConnectorType.SpurSegmentProtector;
				case "SpurFieldBusBarrier":	return enumConnectorType.SpurFieldBusBarrier;
				case "MSpurPowerSupply":	return enumConnectorType.MSpurPowerSupply;
				case "HostPowerSupply":		return enumConnectorType.HostPowerSupply;
				case "MHostPowerSupply":	return enumConnectorType.MHostPowerSupply;
				default :					return enumConnectorType.Undefined;
			}
		}
	}
}
