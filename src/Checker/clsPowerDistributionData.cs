using Xml = System.Xml;
namespace SegPlan.Checker
{
	/// <summary>
    /// PowerDistribution object -- adds the voltage drop
	/// </summary>
    public sealed class clsPowerDistributionData :
		clsPowerDistributionCableData
	{
		#region member variables
		/// <summary>
		/// Starts at zero until it is set.
		/// </summary>
		private double _voltageDrop = 0;
		#endregion

		#region properties

		/// <summary>
		/// voltage drop across this power distribution
		/// </summary>
		public double VoltageDrop
		{
			get 
			{
				return this._voltageDrop;
			}
			set
			{
				this._voltageDrop = value;
			}
		}

		#endregion
	}
}
