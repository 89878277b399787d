using System;
using System.Drawing;
using System.Xml;

namespace SegPlan.Data
{
	/// <summary>
	/// Clipboard and delete commands of the object that has the focus (FrmMain's Edit menu).
	/// </summary>
	public interface ICopyPaste
	{
		bool CanCut();
		bool CanCopy();
		bool CanPaste();
		bool CanDelete();
		void Cut();
		void Copy();
		void Paste();
		void Delete();
	}

	/// <summary>
	/// Reads (bWrite false) or writes (bWrite true) the object from or to XElement.
	/// </summary>
	public interface ISerializable
	{
		bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement);
	}

	public delegate void StdParameterChangeDelegate(clsStdParameter sender);
	public delegate void StdDeviceDelegate(clsStdDevice sender, clsStdParameter parameter);
	public delegate void ObjectChangedEvent(object sender);

	public enum enumParameterType
	{
		ptBool, ptCableType, ptDouble, ptFBType, ptFktCoeff, ptFormatedText, ptLong, ptString
	}

	public enum enumDeviceType
	{
		dtUnknown, dtMaster, dtPowerSupply, dtCable, dtJunctionBox, dtFieldBusBarrier, dtTerminator, dtLPBarrier, dtEndDevice, dtSimpleDevice
	}

	/// <summary>
	/// A catalog device without a category attribute is a standard device.
	/// </summary>
	public enum enumDeviceCategory
	{
		dcStandard = 0, dcTemplate, dcUserDefined
	}

	public enum enumCableMainType
	{
		Undefined, TypeA, TypeB
	}

	/// <summary>
	/// Ordered by weight: None lowest, Error highest.
	/// </summary>
	public enum enumErrorType
	{
		None, Task, Warning, Error
	}

	public enum enumElementChangeType
	{
		ecCreated, ecDeleted, ecConnectionChange, ecDeviceParamChange, ecCableParamChange
	}

	public enum enumTextAdjustments
	{
		taTop, taMiddle, taBottom
	}

	/// <summary>
	/// The order matters: the eight In types first (the connection matrix's rows), then the Out
	/// and the Spur types, each group contiguous, with the terminator last in its group.
	/// </summary>
	public enum enumConnectorType
	{
		Undefined = -1,
		InMaster, InPowerSupply, InJunctionBox, InSegmentProtector, InFieldBusBarrier, InLPBarrier, InEndDevice, InTerminator,
		OutPowerSupply, OutJunctionBox, OutSegmentProtector, OutFieldBusBarrier, OutLPBarrier, OutTerminator,
		SpurJunctionBox, SpurSegmentProtector, SpurFieldBusBarrier, MSpurPowerSupply, HostPowerSupply, MHostPowerSupply,
		None
	}

	/// <summary>
	/// Position and alignment of a device's or cable's text block, from a graphic's TextBox node.
	/// </summary>
	public class clsTextBoxAdjustment
	{
		public Point Position;
		public enumTextAdjustments HorizAdjust = enumTextAdjustments.taTop;
		public enumTextAdjustments VertAdjust = enumTextAdjustments.taTop;
		public int MinWidth;
		public int MinHeight;

		public clsTextBoxAdjustment()
		{
		}

		public clsTextBoxAdjustment(XmlNode node)
		{
			if (node == null)
				return;
			Position = new Point(readInt(node, clsXmlLoader.C_x), readInt(node, clsXmlLoader.C_y));
			HorizAdjust = readAdjustment(node, clsXmlLoader.C_horz);
			VertAdjust = readAdjustment(node, "vert");
			MinWidth = readInt(node, clsXmlLoader.C_minWidth);
			MinHeight = readInt(node, clsXmlLoader.C_minHeight);
		}

		public int X
		{
			get { return Position.X; }
			set { Position.X = value; }
		}

		public int Y
		{
			get { return Position.Y; }
			set { Position.Y = value; }
		}

		private static int readInt(XmlNode node, string name)
		{
			XmlNode attr = node.Attributes.GetNamedItem(name);
			return attr != null ? XmlConvert.ToInt32(attr.Value) : 0;
		}

		private static enumTextAdjustments readAdjustment(XmlNode node, string name)
		{
			XmlNode attr = node.Attributes.GetNamedItem(name);
			if (attr == null)
				return enumTextAdjustments.taTop;
			switch (attr.Value)
			{
				case clsXmlLoader.C_middle: return enumTextAdjustments.taMiddle;
				case clsXmlLoader.C_bottom:
				case clsXmlLoader.C_right: return enumTextAdjustments.taBottom;
				default: return enumTextAdjustments.taTop;
			}
		}
	}

	/// <summary>
	/// A catalog device whose DeviceData is none of the known kinds; it takes no part in the
	/// electrical calculation.
	/// </summary>
	public class clsDevSimple : clsStdDevice
	{
		private clsDevSimple(clsStdDevice srcObj) : base(srcObj)
		{
		}

		public clsDevSimple(XmlNode node) : base(node)
		{
		}

		public override enumDeviceType Type
		{
			get { return enumDeviceType.dtSimpleDevice; }
		}

		public override clsStdDevice GetCopy()
		{
			return new clsDevSimple(this);
		}

		public override LORVINOR.CQuadripole Quadripole(ref LORVINOR.CFreqParam f, double Temperature)
		{
			return LORVINOR.CQuadripole.QuadSimple(ref f);
		}
	}
}
