using System;

namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// A class for calculating solute concentrations and capacities using the Langmuir Isotherm
	/// </summary>
	public static class LangmuirAdsorptionIsotherm
	{
		/// <summary>
		/// A structure to hold Langmuir model parameters
		/// </summary>
		public struct Parameters
		{
			/// <summary>
			/// A constructor keeping the Qmax and K variables
			/// </summary>
			/// <param name="Qmax"></param>
			/// <param name="K"></param>
			public Parameters( double Qmax, double K )
			{
				this.Qmax = Qmax;
				this.K = K;
			}

			/// <summary>
			/// The maximum binding capacity
			/// </summary>
			public double Qmax;

			/// <summary>
			/// The dissociation constant
			/// </summary>
			public double K;

			/// <summary>
			/// Returns true of the parameters are valid, false otherwise
			/// </summary>
			public bool AreValid => Qmax > 0 && K >= 0;
		}

		/// <summary>
		/// Returns the stationary phase concentration of solute present at equilibrium
		/// </summary>
		/// <param name="parameters">The Langmuir Isotherm parameters</param>
		/// <param name="cstar">The mobile phase solute concentration (g/L or mg/mL)</param>
		public static double Qstar( Parameters parameters, double cstar )
		{
			if( parameters.Qmax <= 0 || parameters.K < 0 )
			{
				throw new ArgumentException( "Invalid model parameters" );
			}

			// Langmuir equilibrium q = Qmax c / (K + c). With Qmax = 10, K = 1 and c = 1, this
			// gives q = 5; with c = 0, it gives 0.
			return parameters.Qmax * cstar / ( parameters.K + cstar );
		}

		/// <summary>
		/// Returns the non-equilibrium stationary phase concentration of solute present at equilibrium
		/// </summary>
		/// <param name="parameters">The Langmuir Isotherm parameters</param>
		/// <param name="c0">The initial mobile phase solute concentration (g/L or mg/mL)</param>
		/// <param name="q0">The initial stationary phase solute concentration, may be zero (g/L or mg/mL)</param>
		/// <param name="Vl">The liquid phase volume surrounding the resin beads</param>
		/// <param name="Vgel">The gel phase volume internal to the resin beads</param>
		public static double Qstar( Parameters parameters, double c0, double q0, double Vl, double Vgel )
		{
			if( parameters.Qmax <= 0 || parameters.K < 0 )
			{
				throw new ArgumentException( "Invalid model parameters" );	
			}

			// b is the gel-to-liquid volume ratio. The mass balance c0 + b q0 = c + b q combined
			// with the isotherm gives a quadratic in q, and the minus root is taken.
			double b = Vgel / Vl;
			double bq = -( c0 + parameters.K + b * ( parameters.Qmax + q0 ) );
			double cq = parameters.Qmax * ( c0 + b * q0 );
			return ( -bq - Math.Sqrt( bq * bq - 4.0 * b * cq ) ) / ( 2.0 * b );
		}

		/// <summary>
		/// Returns the mobile phase solute concentration required to bind the given stationary phase solute concentration
		/// </summary>
		/// <param name="parameters">The Langmuir Isotherm parameters</param>
		/// <param name="qstar">The stationary phase solute concentration (g/L or mg/mL)</param>
		public static double Cstar( Parameters parameters, double qstar )
		{
			if( parameters.Qmax <= 0 || parameters.K < 0 )
			{
				throw new ArgumentException( "Invalid model parameters" );	
			}

			// This is the inverse of the isotherm. It divides by zero when qstar equals Qmax, and
			// the result is negative above Qmax.
			return qstar * parameters.K / ( parameters.Qmax - qstar );
		}

		/// <summary>
		/// Returns the non-equilibrium mobile phase concentration of solute present at equilibrium
		/// </summary>
		/// <param name="parameters">The Langmuir Isotherm parameters</param>
		/// <param name="c0">The initial mobile phase solute concentration (g/L or mg/mL)</param>
		/// <param name="q0">The initial stationary phase solute concentration, may be zero (g/L or mg/mL)</param>
		/// <param name="Vl">The liquid phase volume surrounding the resin beads</param>
		/// <param name="Vgel">The gel phase volume internal to the resin beads</param>
		public static double Cstar( Parameters parameters, double c0, double q0, double Vl, double Vgel )
		{
			if( parameters.Qmax <= 0 || parameters.K < 0 )
			{
				throw new ArgumentException( "Invalid model parameters" );	
			}

			// Here the ratio is inverted to liquid over gel, so the quadratic is solved for c, and
			// the plus root keeps c non-negative.
			double b = Vl / Vgel;
			double aq = -( q0 - parameters.Qmax + b * ( c0 - parameters.K ) );
			double cq = -( parameters.K * ( q0 + b * c0 ) );
			return ( -aq + Math.Sqrt( aq * aq - 4.0 * b * cq ) ) / ( 2.0 * b );
		}

		/// <summary>
		/// Returns the model parameters for the Langmuir model that are estimated via the Hanes-Woolf method
		/// </summary>
		public static Parameters EstimateParameters( AIDataPoint[] points )
		{
			int N = 0;
			double A1 = 0;
			double A2 = 0;
			double B1 = 0;
			double B2 = 0;
			double C1 = 0;

			for( int i = 0; i < points.Length; i++ )
			{
				if( points[ i ].C < 0 || points[ i ].Q < 0 )
				{
					throw new ArgumentException( "Invalid data point -- all C, Q must be non-negative", "points" );
				}

				// The Hanes-Woolf sums regress C/Q against C. A point with Q equal to 0 has no
				// defined C/Q, so it is left out of these sums.
				if( points[ i ].Q != 0 )
				{
					N += 1;
					A1 += points[ i ].C;
					A2 += points[ i ].C / points[ i ].Q;
					B1 += points[ i ].C * points[ i ].C;
					B2 += points[ i ].C * points[ i ].C / points[ i ].Q;
				}

				if( points[ i ].C != 0 )
				{
					C1 += points[ i ].Q * ( 1.0 + points[ i ].C ) / points[ i ].C;
				}
			}

			if( N >= 2 )
			{
				// The least-squares slope is beta, equal to 1/Qmax, and the intercept is alpha,
				// equal to K/Qmax. With all points at the same C, the denominator is zero.
				double beta = ( N * B2 - A1 * A2 ) / ( N * B1 - A1 * A1 );
				double alpha = ( B1 * A2 - B2 * A1) / ( N * B1 - A1 * A1 );
				
				// A fit that yields a non-positive slope or a negative intercept would break the
				// parameter rules, so it falls back to an average-based Qmax with K fixed at 1.
				if( beta > 0 && alpha >= 0 )
				{
					return new Parameters( 1.0 / beta, alpha / beta );
				}
				else if( C1 > 0 )
				{
					// The fallback uses C1/N with N counting every point with Q not 0, including
					// those with C equal to 0 that added nothing to C1.
					return new Parameters( C1 / N, 1.0 );
				}
			}

			// Default parameters
			return new Parameters( 1.0, 1.0 );
		}
	}
}
