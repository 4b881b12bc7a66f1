namespace Mimera.Htpd.MLC
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Mimera.Htpd.XSerializer;
        
    /// <summary>
    /// Defines a well layout where the wells contain different levels of some study factors.
    /// </summary>
    public class CustomDesign
    {
        /// <summary>
        /// The factor count is stored on its own and is never checked against the list of factor
        /// names.
        /// </summary>
        private int numberOfFactors;
        private string replicates;
    
        private readonly List<WellDesignItem> items;
        private readonly List<string> factors;
        private string name;
        private string description;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public CustomDesign()
        {
            this.items = new List<WellDesignItem>();
            this.factors = new List<string>();
        }


        /// <summary>
        /// Gets or sets the short description of the design.
        /// </summary>
        /// <remarks>This is used by the XML serializer.</remarks>
        /// <seealso cref="Name"/>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// Gets or sets the name of the design.
        /// </summary>
        /// <remarks>This is used by the XML serializer.</remarks>
        /// <seealso cref="Description"/>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }


		/// <summary>
		/// Gets or sets the number of factors included in this design.
		/// </summary>
		public int Factors
		{
            get { return this.numberOfFactors; }
            set { this.numberOfFactors = value; }
        }

		/// <summary>
		/// Gets or sets the number of replicates of each experiment.
		/// </summary>
		public string Replicates
        {
            get { return this.replicates; }
            set { this.replicates = value; }
        }

		/// <summary>
		/// Gets all the design items.
		/// </summary>
		public WellDesignItem[] DesignItems
		{
            get { return this.items.ToArray(); }
        }

		/// <summary>
		/// Gets the names of the factors included in this design.
		/// </summary>
		public string[] FactorNames
		{
            get { return this.factors.ToArray();  }
        }

		/// <summary>
		/// Sets the level of a factor at another location.
		/// </summary>
		/// <param name="row">The location in rows, e.g. "A".</param>
		/// <param name="column">The location in columns, e.g. 1.</param>
		/// <param name="factor">The name of the factor.</param>
		/// <param name="level">The level of the factor at the specified location.</param>
		public void SpecifyFactorLevel( string row, string column, string factor, string level )
		{
			// Only the row is uppercased; the column, factor and level are stored as given, and
			// the same well and factor may be added more than once.
			this.items.Add( new WellDesignItem( row.ToUpper(CultureInfo.InvariantCulture), column, factor, level ) );
		}

		/// <summary>
		/// Adds a new factor to this design.
		/// </summary>
		/// <param name="factorName">The name of the factor.</param>
		public void AddFactor( string factorName )
		{
			// Factor names are compared case-sensitively, so "pH" and "PH" count as two factors.
			if( factors.Contains( factorName ) )
				return;

			factors.Add( factorName );
		}

		/// <summary>
		/// Gets the layout of a specific factor.
		/// </summary>
		/// <param name="factor">The name of the factor.</param>
		/// <returns>The design item(s) for the specified factor.</returns>
		public WellDesignItem[] GetFactorLayout( string factor )
		{
            // Items keep the order they were added in; an unknown factor gives an empty array.
            List<WellDesignItem> l = new List<WellDesignItem>();
            foreach (WellDesignItem item in items)
                if (item.Factor == factor)
                    l.Add(item);

            return l.ToArray();
        }

		/// <summary>
		/// Gets all plate design items at a specific plate row.
		/// </summary>
		/// <param name="row">The plate row.</param>
		/// <returns>Layout items for the specified row.</returns>
		public WellDesignItem[] GetFactorLayoutsByPlateRow( string row )
		{
            List<WellDesignItem> l = new List<WellDesignItem>();

            // Rows are compared exactly; SpecifyFactorLevel stores them uppercased, so a lowercase
            // row here finds nothing.
            foreach (WellDesignItem item in items)
                if (item.Row == row)
                    l.Add(item);

            return l.ToArray();
        }
    }

    /// <summary>
    /// Specifies one factor of a plate layout (design).
    /// </summary>
    public struct WellDesignItem
    {
        /// <summary>
        /// The plate row.
        /// </summary>
        public string Row;

        /// <summary>
        /// The plate column.
        /// </summary>
        public string Column;

        /// <summary>
        /// The level index of the factor at the specified row and column.
        /// </summary>
        public string Level;

        /// <summary>
        /// The factor name.
        /// </summary>
        public string Factor;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="row">The plate row that this parameter belongs to.</param>
        /// <param name="column">The plate column that this parameter belongs to.</param>
        /// <param name="factor">The name of the factor.</param>
        /// <param name="level">The level of the factor in the specified row and column.</param>
        public WellDesignItem(string row, string column, string factor, string level)
        {
            Row = row;
            Column = column;
            Level = level;
            this.Factor = factor;
        }

        /// <summary>
        /// Returns the fully qualified type name of this instance.
        /// </summary>
        /// <returns>A <see cref="T:System.String"></see> containing a fully qualified type name.</returns>
        public override string ToString()
        {
            return "Factor: " + Factor + "; Row: " + Row + "; Column: " + Column + "; Level: " + Level;
        }
    }
}
