/*
 * Loads one checker configuration from XML: scalar limits wrapped as parameter objects, a
 * symmetric 20×20 connection matrix, a five-column trunk length table with its resistance bounds,
 * and a spur length table. The XML constructor first resolves which CheckerConfigData element to
 * read, then fills the fields in sequence, with two private readers parsing whitespace-separated
 * numbers from element text. The copy constructor builds new parameter and spur-table objects but
 * passes both arrays on by reference, so a copy and its source share them.
 */
using System;
using System.Xml;

namespace SegPlan.Data
{
	/// <summary>
	/// checker configuration data: limits, connection matrix and trunk length table
	/// </summary>
	public class clsCheckerConfigData
	{
		#region private member variables
		
		private readonly string _CheckerID;
		private readonly clsParamLong _CommMembersMax;
		private readonly clsParamDouble _CableLengthMax;
		private readonly clsParamDouble _SubSpurLengthMax;
		private readonly clsParamDouble _SpliceLengthMax;
		private readonly clsParamDouble _SubSpurLengthDelta;
		private readonly clsPointFLine _SpurLengthTable;
		private double[,] _dartTrunkLengthTable;
		private readonly int[,] _connectionMatrix = new int[20,20];

        private double _dartTrunkResistanceMin = Double.NaN;
		private double _dartTrunkResistanceMax = Double.NaN;
		#endregion

		#region constructors

		/// <summary>
		/// Without a checkerConfigDataRef attribute the node itself is used, but only if it is
		/// named CheckerConfigData. With one, the leading // makes the XPath search the whole
		/// owning document for the CheckerConfigData whose checkerConfigDataKey equals the
		/// attribute value. Either way, no match throws below.
		/// </summary>
		public clsCheckerConfigData(XmlNode ReferenceNode)
		{
			XmlNode configNode = null;
			XmlNode refAttr = ReferenceNode.Attributes["checkerConfigDataRef"];
			if (refAttr == null)
			{
				if (ReferenceNode.Name == "CheckerConfigData")
					configNode = ReferenceNode;
			}
			else
				configNode = ReferenceNode.SelectSingleNode(String.Format("//CheckerConfigDatas/CheckerConfigData [@checkerConfigDataKey = \"{0}\"]", refAttr.Value));

			if (configNode == null)
				throw new Exception("Checker Configuration Data not found!");

			_CheckerID = configNode.Attributes["checkerConfigDataKey"].Value;
			_CommMembersMax = new clsParamLong(configNode.SelectSingleNode("CommMembersMax"));
			_CableLengthMax = new clsParamDouble(configNode.SelectSingleNode("CableLengthMax"));
			_SubSpurLengthMax = new clsParamDouble(configNode.SelectSingleNode("SubSpurLengthMax"));
			_SpliceLengthMax = new clsParamDouble(configNode.SelectSingleNode("SpliceLengthMax"));
			_SubSpurLengthDelta = new clsParamDouble(configNode.SelectSingleNode("SubSpurLengthDelta"));
			doReadConnectionMatrix(configNode.SelectSingleNode("ConnectionTable"));
			doReadDartTrunkLengthTable(configNode.SelectSingleNode("DartTrunkLengthTable"));
			_SpurLengthTable = new clsPointFLine(configNode.SelectSingleNode("SpurLengthTable"));
		}

		public clsCheckerConfigData(clsCheckerConfigData srcObj)
		{
			_CheckerID = srcObj._CheckerID;
			_SpurLengthTable = new clsPointFLine(srcObj._SpurLengthTable);
			_CommMembersMax = new clsParamLong(srcObj._CommMembersMax);
			_CableLengthMax = new clsParamDouble(srcObj._CableLengthMax);
			_SubSpurLengthMax = new clsParamDouble(srcObj._SubSpurLengthMax);
			_SpliceLengthMax = new clsParamDouble(srcObj._SpliceLengthMax);
			_SubSpurLengthDelta = new clsParamDouble(srcObj.SubSpurLengthDelta);
			// Arrays are assigned, not cloned, so writing through DartTrunkLengthTable or
			// Connections on either object changes both.
			_dartTrunkLengthTable = srcObj._dartTrunkLengthTable;
			_dartTrunkResistanceMin = srcObj._dartTrunkResistanceMin;
			_dartTrunkResistanceMax = srcObj._dartTrunkResistanceMax;
			_connectionMatrix = srcObj._connectionMatrix;
		}

		#endregion

		#region public members

		public string CheckerID
		{
			get
			{
				return _CheckerID;
			}
		}

		public clsParamLong CommMembersMax
		{
			get
			{
				return _CommMembersMax;
			}
		}

		public clsParamDouble CableLengthMax
		{
			get
			{
				return _CableLengthMax;
			}
		}

		public clsParamDouble SubSpurLengthMax
		{
			get
			{
				return _SubSpurLengthMax;
			}
		}

		public clsParamDouble SpliceLengthMax
		{
			get
			{
				return _SpliceLengthMax;
			}
		}

		public clsParamDouble SubSpurLengthDelta
		{
			get
			{
				return _SubSpurLengthDelta;
			}
		}

		public clsPointFLine SpurLengthTable
		{
			get
			{
				return _SpurLengthTable;
			}
		}

		public int[,] Connections
		{
			get
			{
				return _connectionMatrix;
			}
		}

		public double[,] DartTrunkLengthTable
		{
			get
			{
				return _dartTrunkLengthTable;
			}
		}

		public double DartTrunkResistanceMin
		{
			get
			{
				return _dartTrunkResistanceMin;
			}
		}

		public double DartTrunkResistanceMax
		{
			get
			{
				return _dartTrunkResistanceMax;
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Each child of ConnectionTable supplies one row: its name gives the row index, names
		/// mapped to -1 are skipped, and its text is a list of integers. Because column starts at 7
		/// and is incremented before use, values start at column 8, so a row with more than 12
		/// values passes index 19 and throws. Each value is mirrored: row 2 with text "1 0" sets
		/// [2,8] and [8,2] to 1, and [2,9] and [9,2] to 0.
		/// </summary>
		private void doReadConnectionMatrix(XmlNode node)
		{
			char[] separators = " \t\n\r".ToCharArray();
			foreach (XmlNode rowNode in node)
			{
				int rowId = (int)clsConnectorDesc.StringID2EnumID(rowNode.Name);
				if (rowId != -1)
				{
					string text = rowNode.InnerText.Trim();
					string[] values = text.Split(separators);
					int column = 7;
					foreach (string value in values)
					{
						// Split yields empty strings between consecutive separators, such as a
						// line break followed by tabs; skipping them keeps columns aligned.
						if (value.Length > 0)
						{
							column++;
							int connection = XmlConvert.ToInt32(value);
							_connectionMatrix[rowId, column] = connection;
							_connectionMatrix[column, rowId] = connection;
						}
					}
				}
			}
		}

		/// <summary>
		/// The MinResistance and MaxResistance attributes are required. Rows fill columns from 0,
		/// so fewer than five values leave trailing zeros and more than five throw.
		/// </summary>
		private void doReadDartTrunkLengthTable(XmlNode node)
		{
			char[] separators = " \t\n\r".ToCharArray();
			XmlNodeList rows = node.SelectNodes("TrunkLength");
			_dartTrunkLengthTable = new double[rows.Count, 5];
			_dartTrunkResistanceMin = XmlConvert.ToDouble(node.Attributes["MinResistance"].Value);
			_dartTrunkResistanceMax = XmlConvert.ToDouble(node.Attributes["MaxResistance"].Value);
			int row = 0;
			foreach (XmlNode rowNode in rows)
			{
				string text = rowNode.InnerText.Trim();
				string[] values = text.Split(separators);
				int column = 0;
				foreach (string value in values)
				{
					if (value.Length > 0)
					{
						double length = XmlConvert.ToDouble(value);
						_dartTrunkLengthTable[row, column] = length;
						column++;
					}
				}
				row++;
			}
		}

		#endregion
	}
}
