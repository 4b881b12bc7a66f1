using System.Collections;

namespace Mimera.Htpd.MLC
{
    /// <summary>
	/// Encapsulates a collection of plate matrices.
	/// </summary>
	public class UVPlateData
	{
        /// <summary>
        /// Matrices keyed by name; adding a name that already exists throws from the Hashtable.
        /// </summary>
        private readonly Hashtable matrixCollection = new Hashtable ();
		private int noOfWells;
		private string plateName;
		private string[] waveLengths;

        /// <summary>
		/// Inserts a new matrix in the current collection of plate matrices.
		/// </summary>
		/// <param name="name">The matrix identifier.</param>
		/// <param name="matrix">The matrix itself.</param>
		public void AddMatrix (string name, float[][] matrix)
		{
			// The matrix is stored by reference, so later changes by the caller show up here.
			matrixCollection.Add (name, matrix);
		}

		/// <summary>
		/// Verifies if a matrix with a certain identifier exists.
		/// </summary>
		/// <param name="name">The matrix identifier.</param>
		/// <returns>True if a matrix with the given identifier exists, otherwise False.</returns>
		public bool HasMatrix (string name)
		{
			return matrixCollection.ContainsKey (name);
		}

		#region Properties
		/// <summary>
		/// The wavelengths included in this collection of matrices.
		/// </summary>
		public string[] Wavelengths
		{
			get { return waveLengths; }
			set { waveLengths = value; }
		}

		/// <summary>
		/// Provides a matrix by name
		/// </summary>
		public float[][] this[string name]
		{
			// An unknown name returns null rather than throwing.
			get { return (float[][]) matrixCollection[name]; }
		}

		/// <summary>
		/// The number of wells of the corresponding matrices.
		/// </summary>
		public int NumberOfWells
		{
			get { return noOfWells; }
			set { noOfWells = value; }
		}

		/// <summary>
		/// The name of the plate type used.
		/// </summary>
		public string Name
		{
			get { return plateName; }
			set { plateName = value; }
		}
		#endregion
	}
}
