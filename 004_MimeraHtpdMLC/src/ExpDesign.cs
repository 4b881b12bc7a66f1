namespace Mimera.Htpd.MLC
{
	using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

	using Mimera.Htpd.XSerializer;

	/// <summary>
	/// Defines an experimental design, i.e. a specific way to design an experiment.
	/// </summary>
	public class ExpDesign : IXSerializable
	{
		private ExpDesignType metaDesign = null;
		private PlateLayout selectedLayout = null;

		private Factor[] factors;
		private FactorLevelSetup[] factorValues;	// identifies factor starting values

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public ExpDesign()
		{
			factors = new Factor[] {};
			factorValues = new FactorLevelSetup[] {};
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="metaDesign">The meta design of this instance.</param>
		/// <param name="layout">The zero-based index of the layout to use.</param>
		/// <param name="factors">An array of factor classes that represent the factors included in the design.</param>
		/// <param name="values">An array of factor level classes that represent the level setup included in the design.</param>
		public ExpDesign( ExpDesignType metaDesign, int layout, Factor[] factors, FactorLevelSetup[] values )
		{
			this.metaDesign = metaDesign;
			this.factors = factors;
			this.factorValues = values;
			// The layout index must be valid for metaDesign.Layouts; a wrong index throws
			// IndexOutOfRangeException.
			this.selectedLayout = metaDesign.Layouts[layout];
		}

		/// <summary>
		/// Gets the plate type required by this instance.
		/// </summary>
		public PhysicalPlateTypes RequiredPlateType
		{
			get { return metaDesign.RequiredPlateType; }
		}

		/// <summary>
		/// Gets the experimental design type.
		/// </summary>
		public ExpDesignType ExperimentalDesignType
		{
			get { return metaDesign; }
		}

		/// <summary>
		/// Gets or sets the currently selected plate layout.
		/// </summary>
		public PlateLayout SelectedPlateLayout
		{
			get { return selectedLayout; }
			set { selectedLayout = value; }
		}

		/// <summary>
		/// Gets the available plate layouts.
		/// </summary>
		public PlateLayout[] PlateLayouts
		{
			get { return	metaDesign.Layouts; }
		}

		/// <summary>
		/// Gets the name of the experimental design.
		/// </summary>
		public string Name
		{
			get { return metaDesign.Name; }
		}

		/// <summary>
		/// Gets the description of the experimental design.
		/// </summary>
		public string Description
		{
			get { return metaDesign.Description; }
		}

		/// <summary>
		/// Gets all factors.
		/// </summary>
		public Factor[] Factors
		{
			get { return factors; }
		}

		/// <summary>
		/// Gets all factor level values.
		/// </summary>
		public FactorLevelSetup[] Values
		{
			get { return factorValues; }
		}

		/// <summary>
		/// Gets the factor level setup for a given factor.
		/// </summary>
		/// <param name="factor">The factor whose factor level setup to return.</param>
		/// <returns>The factor level setup.</returns>
		/// <exception cref="ArgumentException">The factor does not exists.</exception>
		public FactorLevelSetup GetFactorLevelSetup( Factor factor )
		{
			foreach( FactorLevelSetup setup in factorValues )
			{
				// Setups are matched to factors only by placeholder ID; the first match is
				// returned.
				if( setup.PlaceholderId.Equals(factor.PlaceholderId) )
					return setup;
			}

			throw new ArgumentException("Invalid factor", "factor");
		}

		/// <summary>
		/// Gets a factor placeholder with a given ID.
		/// </summary>
		/// <param name="placeholderId">The placeholder ID to search for.</param>
		/// <returns>The factor placeholder or null if there is none.</returns>
        /// <remarks>Even though the return type is specified as a null-able type, the user must 
        /// always make an explicit null check because the method can return null.</remarks>
        public FactorPlaceholder GetPlaceholder(int placeholderId)
        {
			foreach( FactorPlaceholder placeholder in metaDesign.FactorPlaceholders )
			{
				if( placeholder.PlaceholderId == placeholderId )
					return placeholder;
			}

			return null;
        }

		/// <summary>
		/// Gets a factor with a given internal ID.
		/// </summary>
		/// <param name="placeholderId">The placeholder ID to search for.</param>
		/// <returns>The factor or null if there is none.</returns>
        /// <remarks>Even though the return type is specified as a null-able type, the user must 
        /// always make an explicit null check because the method can return null.</remarks>
        public Factor GetFactor(int placeholderId)
        {
			foreach( Factor factor in factors )
			{
				if( factor.PlaceholderId == placeholderId )
					return factor;
			}

			return null;
        }

		/// <summary>
		/// Gets a factor with a given name.
		/// </summary>
		/// <param name="name">The name of the factor to search for.</param>
		/// <returns>The factor or null if there is none.</returns>
        /// <remarks>Even though the return type is specified as a null-able type, the user must 
        /// always make an explicit null check because the method can return null.</remarks>
        public Factor GetFactor(string name)
        {
			foreach( Factor factor in factors )
			{
				// Factor names are compared ignoring case, unlike CustomDesign.AddFactor.
				if( factor.Name.Equals( name, StringComparison.OrdinalIgnoreCase ) )
					return factor;
			}

			return null;
        }


		/// <summary>
		/// Serializes to XML data.
		/// </summary>
		/// <param name="writer">An XML writer.</param>
		public void Serialize( XSerializeWriter writer )
		{
			writer.CreateRootElement( "experimentaldesign" );

			// Deserialize reads the first child as the design type and the following siblings in a
			// fixed order, so the child order written here has to stay the same.
			if( metaDesign != null )
				metaDesign.Serialize( writer );

			writer.CurrentNode = writer.CreateElement( "factors" );
			foreach( Factor factor in factors )
				factor.Serialize( writer );
			writer.SetPreviousNode();

			writer.CurrentNode = writer.CreateElement( "factorvalues" );
			foreach( FactorLevelSetup value in factorValues )
				value.Serialize( writer );
			writer.SetPreviousNode();

			if( selectedLayout != null )
				selectedLayout.Serialize( writer );

			writer.SetPreviousNode();
		}

		/// <summary>
		/// Deserializes from XML data.
		/// </summary>
		/// <param name="reader">An XML reader.</param>
		public void Deserialize( XSerializeReader reader )
		{
			if( !reader.CurrentNode.Name.Equals( "experimentaldesign" ) )
				throw new XmlException( "Wrong type of node" );

			try
			{
				// On failure the reader is stepped back one level before the exception is passed
				// on.
				reader.SetCurrentNode( reader.CurrentNode.FirstChild );
				metaDesign = new ExpDesignType();
				metaDesign.Deserialize( reader );
			}
			catch
			{
				reader.SetPreviousNode();
				throw;
			}
			

			// The factors are found by position as the next sibling, not by name.
			reader.SetCurrentNode( reader.CurrentNode.NextSibling );
            List<Factor> factorList = new List<Factor>();

			foreach( XmlNode factorNode in reader.CurrentNode.ChildNodes )
			{
				reader.SetCurrentNode( factorNode );
				Factor factor = new Factor();
				factor.Deserialize( reader );
				factorList.Add(factor);
				reader.SetPreviousNode();
			}
            factors = factorList.ToArray();


			// The factor values are taken from the sibling after the factors.
			reader.SetCurrentNode( reader.CurrentNode.NextSibling );
            List<FactorLevelSetup> uservalues = new List<FactorLevelSetup>();

			foreach( XmlNode factorValueNode in reader.CurrentNode.ChildNodes )
			{
				reader.SetCurrentNode( factorValueNode );
				FactorLevelSetup value = new FactorLevelSetup();
				value.Deserialize( reader );
				uservalues.Add(value);
				reader.SetPreviousNode();
			}
            factorValues = uservalues.ToArray();


			try
			{
				// The plate layout must be the fourth child; if it is missing, reading fails here
				// and is rethrown.
				reader.SetCurrentNode( reader.CurrentNode.NextSibling );
				selectedLayout = new PlateLayout();
				selectedLayout.Deserialize( reader );
			}
			catch
			{
				// Goes back over the four sibling steps taken above before passing the exception
				// on.
				reader.SetPreviousNode(4);
				throw;
			}

			// Stepping back four levels leaves the reader on the "experimentaldesign" node, which
			// is where Serialize started.
			reader.SetPreviousNode(4);
		}
	}

	/// <summary>
	/// Defines an experimental design template, i.e. a generic way to setup an experiment.
	/// </summary>
	public class ExpDesignType : IXSerializable
	{
		private string name;
		private string description;
		private PhysicalPlateTypes requiredPlateType;
		private string replicates;

		private FactorPlaceholder[] factorPlaceholders;
		private PlateLayout[] layouts;

		private bool preferredDesign;

		/// <summary>
		/// Creates a new, fully specified instance.
		/// </summary>
		public ExpDesignType( string name, string description, PhysicalPlateTypes applicationType,
			string replicates, FactorPlaceholder[] factorPlaceholders, PlateLayout[] layouts, bool preferred )
			: this()
		{
			this.name = name;
			this.description = description;
			this.requiredPlateType = applicationType;
			this.replicates = replicates;
			this.factorPlaceholders = factorPlaceholders;
			this.layouts = layouts;
			this.preferredDesign = preferred;
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public ExpDesignType()
		{
			name = String.Empty;
			requiredPlateType = PhysicalPlateTypes.None;
			factorPlaceholders = new FactorPlaceholder[] {};
			layouts = new PlateLayout[] {};
		}

		/// <summary>
		/// Gets a value indicating whether to display the experimental design in the design selection dialog.
		/// </summary>
		public bool PreferredDesign
		{
			get { return preferredDesign; }
		}			


		/// <summary>
		/// Gets the name of this experimental design.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the description of this experimental design.
		/// </summary>
		public string Description
		{
			get { return description; }
		}

		/// <summary>
		/// Gets the plate type required by this experimental design.
		/// </summary>
		public PhysicalPlateTypes RequiredPlateType
		{
			get { return requiredPlateType; }
		}

		/// <summary>
		/// Gets the number of replicates.
		/// </summary>
		public string Replicates
		{
			get { return replicates; }
		}

		/// <summary>
		/// Gets all factor placeholders.
		/// </summary>
		public FactorPlaceholder[] FactorPlaceholders
		{
			get { return	factorPlaceholders; }
		}

		/// <summary>
		/// Gets all plate layout options.
		/// </summary>
		public PlateLayout[] Layouts
		{
			get { return layouts; }
		}


		/// <summary>
		/// Get the number of levels for a given placeholder ID.
		/// </summary>
		/// <param name="placeholderId">The placeholder ID.</param>
		/// <returns>Number of levels.</returns>
		/// <exception cref="ArgumentException">placeholderId does not exists and an exception is raised.</exception>
		public int GetLevels( int placeholderId )
		{
			foreach( FactorPlaceholder placeholder in factorPlaceholders )
			{
				if( placeholder.PlaceholderId == placeholderId )
					return placeholder.Levels;
				
			}

			// Thrown when no placeholder matches; the first match wins if IDs repeat.
			throw new ArgumentException("invalid placeholder id", "placeholderId");
		}


		/// <summary>
		/// Serializes to XML data.
		/// </summary>
		/// <param name="writer">An XML writer.</param>
		public void Serialize( XSerializeWriter writer )
		{
			writer.CreateRootElement( "expdesigntype" );
			writer.CreateAttribute( "name" ).Value = name;
			// The replicate count is kept as a string both when written and when read.
			writer.CreateAttribute( "replicates" ).Value = replicates.ToString(CultureInfo.InvariantCulture);
            writer.CreateAttribute("type").Value = requiredPlateType.ToString();
            // The Boolean is written as "True" or "False", which ReadAttributeBoolean must accept.
            writer.CreateAttribute("preferred").Value = preferredDesign.ToString();

			writer.CurrentNode = writer.CreateElement( "description" );
			writer.CurrentNode.InnerText = description;
			writer.SetPreviousNode();

			writer.CurrentNode = writer.CreateElement( "factors" );
			for( int i=0; i<factorPlaceholders.Length; i++ )
				factorPlaceholders[i].Serialize( writer );
			writer.SetPreviousNode();

			writer.CurrentNode = writer.CreateElement( "layouts" );
			for( int i=0; i<layouts.Length; i++ )
				layouts[i].Serialize( writer );
			writer.SetPreviousNode();

			writer.SetPreviousNode();
		}

		/// <summary>
		/// Deserializes from XML data.
		/// </summary>
		/// <param name="reader">An XML reader.</param>
		public void Deserialize( XSerializeReader reader )
		{
			if( !reader.CurrentNode.Name.Equals( "expdesigntype" ) )
				throw new XmlException( "Wrong type of node" );

			name = reader.ReadAttributeString( "name" );
			replicates = reader.ReadAttributeString( "replicates" );
			// The plate type name must be a member of PhysicalPlateTypes or reading fails.
			requiredPlateType = (PhysicalPlateTypes)reader.ReadAttributeEnum( "type", typeof(PhysicalPlateTypes) );
            preferredDesign = reader.ReadAttributeBoolean("preferred");

			reader.SetCurrentNode( "description" );
			description = reader.ReadElementString();
			reader.SetPreviousNode();

            List<FactorPlaceholder> list = new List<FactorPlaceholder>();
			reader.SetCurrentNode( "factors" );
			// Child elements are read in document order, so placeholders and layouts keep their
			// saved order.
			foreach( XmlNode node in reader.CurrentNode.ChildNodes )
			{
				reader.SetCurrentNode( node );
				FactorPlaceholder placeholder = new FactorPlaceholder();
				placeholder.Deserialize( reader );
				list.Add( placeholder );
				reader.SetPreviousNode();
			}
			reader.SetPreviousNode();
            factorPlaceholders = list.ToArray();


            List<PlateLayout> list2 = new List<PlateLayout>();
			reader.SetCurrentNode( "layouts" );
			foreach( XmlNode node in reader.CurrentNode.ChildNodes )
			{
				reader.SetCurrentNode( node );
				PlateLayout layout = new PlateLayout();
				layout.Deserialize( reader );
				list2.Add( layout );
				reader.SetPreviousNode();
			}
            layouts = list2.ToArray();

			reader.SetPreviousNode();
		}
	}


	/// <summary>
	/// Defines a factor used in an experiment
	/// </summary>
	public class Factor : IXSerializable, IEquatable<Factor>
	{
		private int placeholderId;
		private PropertyType type;
		private ExpProtocolStepTypes variedInStep;	// the protocol step that this factor affects

		private bool hidden;
		private bool isRoot;

		/// <summary>
		/// Creates a new type.
		/// </summary>
		public Factor()
		{
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public Factor( PropertyType type, ExpProtocolStepTypes variedInStep, bool hidden )
		{
			this.type = type;
			this.variedInStep = variedInStep;
			this.hidden = hidden;
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public Factor( PropertyType type, ExpProtocolStepTypes variedInStep, bool hidden, bool isRoot )
		{
			this.type = type;
			this.variedInStep = variedInStep;
			this.hidden = hidden;
			this.IsRoot = isRoot;
		}

        /// <summary>
        /// Creates a new instance from a plate factor defined in the Design Studio.
        /// </summary>
        /// <param name="factor">An experimental design plate factor.</param>
        public Factor(PlateFactor factor)
        {
            type = factor.Type;
            variedInStep = factor.VariedInStep;
            // Factors made from a plate factor are always hidden, keep placeholder ID 0 and are
            // not root.
            hidden = true;
        }

        /// <summary>
		/// Gets the unit of this factor.
		/// </summary>
		public string Unit
		{
            // Unit and PrincipalDataType read the first field of the type, so the type must have
            // at least one field.
            get { return this.type.Fields[0].Unit; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this factor is the root factor of the experimental design.
		/// </summary>
        public bool IsRoot
        {
            get { return this.isRoot; }
            set { this.isRoot = value; }
        }

		/// <summary>
		/// Gets or sets a value indicating whether this factor is hidden in option dialogs.
		/// </summary>
        public bool Hidden
        {
            get { return this.hidden; }
            set { this.hidden = value; }
        }

		/// <summary>
		/// Gets or sets the placeholder ID.
		/// </summary>
        public int PlaceholderId
        {
            get { return this.placeholderId; }
            set { this.placeholderId = value; }
        }

		/// <summary>
		/// Gets or sets the step where this factor has variable levels.
		/// </summary>
        public ExpProtocolStepTypes VariedInStep
        {
            get { return this.variedInStep; }
            set { this.variedInStep = value; }
        }


		/// <summary>
		/// Gets the property description
		/// </summary>
		public string Description
		{
			get { return this.type.Description; }
		}

		/// <summary>
		/// Gets a value that indicates whether this is a custom property.
		/// </summary>
		public bool IsCustom
		{
			get { return this.type.IsCustomPropertyType; }
		}

		/// <summary>
		/// Gets the name of the property.
		/// </summary>
		public string Name
		{
			get { return this.type.Name; }
		}

		/// <summary>
		/// Gets or sets the property type.
		/// </summary>
		public PropertyType Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		/// <summary>
		/// Gets the principal data type.
		/// </summary>
		public PropertyDataType PrincipalDataType
		{
			get { return this.type.Fields[0].DataType; }
		}


        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"></see> to compare with the current <see cref="T:System.Object"></see>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>; otherwise, false.
        /// </returns>
        /// <exception cref="T:System.NullReferenceException">
        /// The <paramref name="obj"/> parameter is null.
        /// </exception>
        public override bool Equals(object obj)
        {
            // An object of another type, or a null object, is never equal to this factor.
            Factor other = obj as Factor;
            if( other == null ) return false;
            return this.Equals(other);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash uses only the type and the step, which equal factors always share, so it
            // agrees with Equals.
            return this.type.GetHashCode() ^ this.variedInStep.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return string.Format("name={0}, placeholder={1}, steps={2}{3}{4}",
                this.type.Name, placeholderId, variedInStep,
                this.isRoot ? ", root" : "", this.hidden ? ", hidden" : "");
        }


        /// <summary>
		/// Serializes to XML data.
		/// </summary>
		/// <param name="writer">An XML writer.</param>
		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement( "factor" );
			
			type.Serialize( writer );

			writer.CreateAttribute( "id" ).Value = placeholderId.ToString(CultureInfo.InvariantCulture);
			writer.CreateAttribute( "steps" ).Value = variedInStep.ToString();
			// The hidden flag is stored under the attribute name "readonly".
			writer.CreateAttribute( "readonly" ).Value = hidden.ToString(CultureInfo.InvariantCulture);
			writer.CreateAttribute( "root" ).Value = isRoot.ToString(CultureInfo.InvariantCulture);

			writer.SetPreviousNode();
		}

		/// <summary>
		/// Deserializes from XML data.
		/// </summary>
		/// <param name="reader">An XML reader.</param>
		public void Deserialize(XSerializeReader reader)
		{
			if( !reader.CurrentNode.Name.Equals("factor") )
				throw new XmlException("Wrong type of node");

			// The step name is parsed case-sensitively and must match an ExpProtocolStepTypes
			// member.
			variedInStep = (ExpProtocolStepTypes)Enum.Parse( typeof(ExpProtocolStepTypes), reader.ReadAttributeString( "steps" ) );
			placeholderId = reader.ReadAttributeInt32( "id" );
			hidden = reader.ReadAttributeBoolean( "readonly" );
			isRoot = reader.ReadAttributeBoolean( "root" );

			// The property type is read last, from the same factor node, after the factor's own
			// attributes.
			type = PropertyType.CreateAndDeserialize( reader );
		}

        public bool Equals(Factor other)
        {
			// Factors are equal only when the placeholder ID, step, hidden flag and root flag all
			// match, and either both types are null or the types are equal.
			if( !placeholderId.Equals(other.placeholderId) || !variedInStep.Equals(other.variedInStep) ||
				!hidden.Equals(other.hidden) || !isRoot.Equals(other.isRoot) ) return false;

			if( (type != null)&&(other.type != null) )
			{
				if( !this.type.Equals( other.type ) ) return false;
			}
			else
				if( (type != null)||(other.type != null) ) return false;

			return true;
        }
    }
}
