namespace Mimera.Htpd.DMC
{
    using Mimera.Htpd.MLC;

    /// <summary>
    /// Simple Class for property meta data from StepTypes.xml to decide if 
    /// a property can binds to a phase
    /// </summary>
    public class StepPropertyMap
    {
        /// <summary>
        /// Specifies the binding behavior between properties and phases.
        /// </summary>
        private readonly PropertyPhaseBindingType bindingType;
        private readonly string name;
        private readonly ExpProtocolStepTypes phase;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepPropertyMap"/> class.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="phase">
        /// The phase.
        /// </param>
        /// <param name="phaseBindingType">
        /// The phase binding type.
        /// </param>
        public StepPropertyMap(string name, ExpProtocolStepTypes phase, PropertyPhaseBindingType phaseBindingType)
        {
            this.name = name;
            this.phase = phase;
            this.bindingType = phaseBindingType;
        }

        /// <summary>
        /// Gets the phase.
        /// </summary>
        public ExpProtocolStepTypes Phase
        {
            get { return phase; }
        }

        /// <summary>
        /// Gets the property name.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gets the binding type.
        /// </summary>
        public PropertyPhaseBindingType BindingType
        {
            get { return bindingType; }
        }
    }
}
