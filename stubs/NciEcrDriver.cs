// Stand-in for the NciEcr scale driver, an outside managed library that is not here: there is no
// scale, so the load on it is whatever its caller puts there, and GetWeight reads that load.
namespace Brarovo.CashServer.Devices.Scales
{
	public enum WeightState { Unstable, Stable, Overload }

	public enum WeightUnit { Gram, Kilogram, Pound }

	public class ManagedWeightingResult
	{
		public double Weight { get; set; }
		public WeightState State { get; set; }
		public WeightUnit Unit { get; set; }
	}
}

namespace Brarovo.CashServer.Devices.Scales.NciEcr
{
	public class NciEcrDriver
	{
		public ManagedWeightingResult Load { get; set; } = new ManagedWeightingResult();

		public ManagedWeightingResult GetWeight(int timeStableInMs)
		{
			return new ManagedWeightingResult { Weight = Load.Weight, State = Load.State, Unit = Load.Unit };
		}
	}
}
