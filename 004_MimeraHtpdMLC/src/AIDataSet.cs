namespace Mimera.Htpd.MLC
{
    using System;
    using System.Collections.Generic;

    /// <summary>
	/// Represents a set of AI model fit data points.
	/// </summary>
	public class AIDataSet
	{
		/// <summary>
		/// Specifies the meaning of a data series.
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// A set of flowthrough breakthrough data
			/// </summary>
			Flowthrough,

			/// <summary>
			/// A set of eluate breakthrough data
			/// </summary>
			Eluate
		};

        /// <summary>
        /// Represents a break-through measurement.
        /// </summary>
        public struct Measurement
        {
            /// <summary>
            /// The gel volume in column volumes.
            /// </summary>
            public double GelVolume;

            /// <summary>
            /// The value of the break-through signal in mass units.
            /// </summary>
            public double Mass;

            /// <summary>
            /// Creates a new instance.
            /// </summary>
            /// <param name="gelVolume"></param>
            /// <param name="mass"></param>
            public Measurement(double gelVolume, double mass)
            {
                this.GelVolume = gelVolume;
                this.Mass = mass;
            }
        }

        private readonly string conditionTag;
		private readonly Type dataType;
		/// <summary>
		/// Measurements keep the order they were added in; no sorting and no duplicate check is
		/// done.
		/// </summary>
		private readonly List<Measurement> measurements = new List<Measurement>();
		private readonly double liquidVolume;
		private readonly double initialMass;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="conditionTag">The condition of the fitted item.</param>
		/// <param name="dataType">The data type of the breakthrough curves.</param>
		/// <param name="liquidVolume">The liquid volume in column volumes.</param>
		/// <param name="initialMass">The initial mass, i.e. the extrapolated mass at zero gel volume.</param>
		public AIDataSet(string conditionTag, Type dataType,
			double liquidVolume, double initialMass)
		{
			this.conditionTag = conditionTag;
			this.dataType = dataType;
			this.liquidVolume = liquidVolume;
			this.initialMass = initialMass;
		}

		/// <summary>
		/// Gets the condition details.
		/// </summary>
		public string ConditionTag
		{
			get { return this.conditionTag; }
		}

		/// <summary>
		/// Specifies the kind of data.
		/// </summary>
		public Type DataType
		{
			get { return dataType; }
		}

		/// <summary>
		/// Gets the liquid volume in column volumes.
		/// </summary>
		public double LiquidVolume
		{
			get { return liquidVolume; }
		}

		/// <summary>
		/// Gets the initial mass.
		/// </summary>
		public double InitialMass
		{
			get { return initialMass; }
		}

		/// <summary>
		/// Gets the number of measurements.
		/// </summary>
		public int MeasurementsCount
		{
			get { return measurements.Count; }
		}

		/// <summary>
		/// Gets all measurements.
		/// </summary>
		public Measurement[] Measurements
		{
			// Returns a copy, so changes to the array do not reach the data set.
			get { return measurements.ToArray(); }
		}

		/// <summary>
		/// Gets the gel volume at a specified data point.
		/// </summary>
		/// <param name="dataPointIndex">The index of the data point.</param>
		/// <returns>The gel volume.</returns>
		public double GelVolume(int dataPointIndex)
		{
			return measurements[dataPointIndex].GelVolume;
		}

		/// <summary>
		/// Gets the flowthrough mass at a specified data point.
		/// </summary>
		/// <param name="dataPointIndex">The index of the data point.</param>
		/// <returns>The flowthrough mass.</returns>
		public double FlowthroughMass(int dataPointIndex)
		{
			// Flowthrough and eluted mass read the same field; which one applies depends only on
			// DataType, which the caller has to check.
			return measurements[dataPointIndex].Mass;
		}

		/// <summary>
		/// Gets the eluted mass at a specified data point.
		/// </summary>
		/// <param name="dataPointIndex">The index of the data point.</param>
		/// <returns>The eluted mass.</returns>
		public double ElutedMass(int dataPointIndex)
		{
			return measurements[dataPointIndex].Mass;
		}

		/// <summary>
		/// Adds a measurements to the data set.
		/// </summary>
		/// <param name="gelVolume">The gel volume in column volumes.</param>
		/// <param name="mass">The mass.</param>
		public void AddMeasurement( double gelVolume, double mass )
		{
			// Any gel volume and mass are accepted, including zero, negative and NaN values.
			measurements.Add(new Measurement(gelVolume, mass));
		}
	}
}
