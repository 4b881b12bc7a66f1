using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// One design of the design list: its name, description, replicates and the number of levels
    /// of each factor.
    /// </summary>
    public class DesignSelectionItem
    {
        public DesignSelectionItem(string name, string description, string replicates, IConvertible[] factorLevels, bool hasLayouts)
        {
            Name = name;
            Description = description;
            Replicates = replicates;
            FactorLevels = factorLevels;
            HasLayouts = hasLayouts;
        }

        public string Name { get; }

        public string Description { get; }

        public string Replicates { get; }

        public IConvertible[] FactorLevels { get; }

        public bool HasLayouts { get; }
    }
}
