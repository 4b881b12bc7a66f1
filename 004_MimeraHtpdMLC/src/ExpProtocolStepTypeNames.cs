namespace Mimera.Htpd.MLC
{
    using Mimera.Htpd.XSerializer;

    /// <summary>
    /// Manages protocol step type names as text
    /// </summary>
    public static class ExpProtocolStepTypeNames
    {
        /// <summary>
        /// Gets the display string value from a protocol step type.
        /// </summary>
        /// <param name="phase">The protocol step type.</param>
        public static string GetDisplayValue(ExpProtocolStepTypes phase)
        {
            // The default text is the enum name plus " step"; the checks below replace it for the
            // combined step types.
            string result = phase.ToString() + " step";

            if (phase == ExpProtocolStepTypes.General)
                result = "No specific step";
            if (phase == ExpProtocolStepTypes.EqLoadWash)
                result = "Eq., Loading & Wash steps";
            if (phase == ExpProtocolStepTypes.EqLoad)
                result = "Eq. & Loading steps";
            if (phase == ExpProtocolStepTypes.IntWash)
                result = "Intermediate Wash steps";
            if (phase == ExpProtocolStepTypes.EqLoadWashElution)
                result = "All steps(Elution study)";
            if (phase == ExpProtocolStepTypes.EqLoadWashIntWashElution)
                result = "All steps(Wash study)";

            return result;
        }

        /// <summary>
        /// Gets the protocol display string value from a protocol step type.
        /// </summary>
        /// <param name="phase">The protocol step type.</param>
        public static string GetProtocolDisplayValue(ExpProtocolStepTypes phase)
        {
            // Only IntWash gets its own text here; every other value is shown by its enum name.
            string result = phase.ToString();
            if (phase == ExpProtocolStepTypes.IntWash)
                result = "Intermediate Wash";

            return result;
        }
    }
}
