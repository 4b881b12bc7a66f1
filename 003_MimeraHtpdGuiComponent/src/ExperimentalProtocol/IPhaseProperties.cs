using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// Provider for the properties of the selected protocol step. PropertyList names every property
    /// the phase offers, and AssignedPropertyList holds the PropertyItem entries in use. Edits to
    /// an assigned entry go back through UpdateValue. InsertProperty, DeleteProperty and
    /// IsPropertyRequired address a property by name. Repeat counts how often the step's data is
    /// collected, and CanRepeat tells whether the step can be repeated.
    /// </summary>
    public interface IPhaseProperties : IDisposable
    {
        /// <summary>
        /// Gets or sets number of times the data of selected step should be collected.
        /// </summary>
        int Repeat { get; set; }

        /// <summary>
        /// Gets an indication whether the selected step can be repeated.
        /// </summary>
        bool CanRepeat { get; }

        /// <summary>
        /// Gets the list of all properties for the current phase.
        /// </summary>
        string[] PropertyList { get; }

        /// <summary>
        /// Gets the assigned properties.
        /// </summary>
        PropertyItem[] AssignedPropertyList { get; }

        /// <summary>
        /// The insert property handle.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="unit">
        /// The unit.
        /// </param>
        void InsertProperty(string name, string unit);

        /// <summary>
        /// The delete property handle.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        void DeleteProperty(string name);

        /// <summary>
        /// The is property required.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// The is property required.
        /// </returns>
        bool IsPropertyRequired(string name);

        /// <summary>
        /// The update value.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        void UpdateValue(PropertyItem item);

        /// <summary>
        /// Occurs when [refresh].
        /// </summary>
        event EventHandler Refresh;
    }

    /// <summary>
    /// Control type.
    /// </summary>
    public enum PropertyControlType
    {
        /// <summary>
        /// Text data type.
        /// </summary>
        Text,

        /// <summary>
        /// Numerical data type.
        /// </summary>
        Numerical,

        /// <summary>
        /// Combo data type.
        /// </summary>
        DropDownList,

        /// <summary>
        /// Number and Test data type.
        /// </summary>
        NumberAndText,

        /// <summary>
        /// User defined is selected or default.
        /// </summary>
        NumberOrTable
    }
}
