/*
 * Holds one set of power-distribution values for a cable: input voltage and input current each as
 * an "Is" and a "Must" value, a series resistance, and a verbose text for each side. The class
 * does no computing or checking of its own; callers fill it through the setters and read it back.
 */
namespace SegPlan.Checker
{
	/// <summary>
	/// Summary description for clsPowerDistributionCableData.
	/// </summary>
	public class clsPowerDistributionCableData
	{
		/// <summary>
		/// Both texts start as empty strings rather than null, so they can be read or joined before
		/// anything is set.
		/// </summary>
		private string _verboseTextIs = string.Empty;
		private string _verboseTextMust = string.Empty;

		public clsPowerDistributionCableData()
		{
		}

		/// <summary>
		/// The numeric fields start at zero until a caller sets them.
		/// </summary>
		private double _inputVoltageIs;

		public double InputVoltageIs
		{
			get
			{
				return _inputVoltageIs;
			}
			set
			{
				_inputVoltageIs = value;
			}
		}

		private double _inputCurrentIs;

		public double InputCurrentIs
		{
			get
			{
				return _inputCurrentIs;
			}
			set
			{
				_inputCurrentIs = value;
			}
		}

		private double _inputVoltageMust;

		public double InputVoltageMust
		{
			get
			{
				return _inputVoltageMust;
			}
			set
			{
				_inputVoltageMust = value;
			}
		}

		private double _inputCurrentMust;

		public double InputCurrentMust
		{
			get
			{
				return _inputCurrentMust;
			}
			set
			{
				_inputCurrentMust = value;
			}
		}

		private double _seriesResistance;

		public double SeriesResistance
		{
			get
			{
				return _seriesResistance;
			}
			set
			{
				_seriesResistance = value;
			}
		}

		public string VerboseTextIs
		{
			get
			{
				return _verboseTextIs;
			}
			set
			{
				_verboseTextIs = value;
			}
		}

		public string VerboseTextMust
		{
			get
			{
				return _verboseTextMust;
			}
			set
			{
				_verboseTextMust = value;
			}
		}
	}
}
