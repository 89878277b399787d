using System.Drawing;

namespace SegPlan.SegmentEditor
{
	// this data is for the whole application the same and becomes
	// (re)initialized ONCE (because static/shared)
	// GREETINGS for less memory consumption 
	// (for each FrmDocument one instance of this objects would be necessary)

	public struct GUIObjs
	{
		// BRUSHES
		public static SolidBrush StdBlackBrush  = new SolidBrush(Color.Black);
		/// <summary>
		/// These brushes are shared by every document window. Disposing one or changing its Color
		/// affects all editors at once.
		/// </summary>
		public static SolidBrush StdLGrayBrush  = new SolidBrush(Color.LightGray);
		public static SolidBrush StdBlueBrush  = new SolidBrush(Color.Blue);
		public static SolidBrush StdRedBrush    = new SolidBrush(Color.Red);
		public static SolidBrush StdLRedBrush    = new SolidBrush(Color.LightCoral);
		public static SolidBrush StdYellowBrush = new SolidBrush(Color.Yellow);
		public static SolidBrush StdWhiteBrush  = new SolidBrush(Color.White);
		public static SolidBrush StdTooltipBrush = new SolidBrush(Color.LightYellow);
		//--------------

		// PENS
		public static Pen StdBlackPen = new Pen(Color.Black, 1.0f);
		/// <summary>
		/// The pens are shared the same way, so changing Width or DashStyle in one drawing routine
		/// leaks into every other one.
		/// </summary>
		public static Pen StdLGrayPen = new Pen(Color.LightGray, 1.0f);
		public static Pen StdBluePen  = new Pen(Color.Blue, 1.0f);
		//---------------

		public static Pen BoldBlackPen = new Pen(Color.Black, 2.0f);
		public static Pen BoldLGrayPen = new Pen(Color.LightGray, 2.0f);
		public static Pen BoldBluePen = new Pen(Color.Blue, 2.0f);
		//-------------------
		
		public static Pen HugeBlackPen = new Pen(Color.Black, 3.0f);
		public static Pen HugeLGrayPen = new Pen(Color.LightGray, 5.0f);
		//-------------------
		public static StringFormat StdStringFormat = new StringFormat();
	} //GU_OBJS
}//namespace
