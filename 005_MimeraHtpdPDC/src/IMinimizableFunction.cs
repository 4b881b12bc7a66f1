namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// A function of several variables that NonlinearMinimizationService can minimize.
	/// </summary>
	public interface IMinimizableFunction
	{
		/// <summary>
		/// Gets the number of variables.
		/// </summary>
		int Dimensions { get; }

		double EvaluateAt(double[] point);
	}
}
