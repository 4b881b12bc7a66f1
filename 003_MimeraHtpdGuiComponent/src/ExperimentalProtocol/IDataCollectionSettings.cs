using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// Provider for the data collection settings list. IsItemChecked, DeleteSettingType, AddSetting
    /// and RemoveSetting identify an entry by its name, while InsertSettingType takes a DataType
    /// together with its value. IsControlEnabled tells the view whether the list may be edited at
    /// all.
    /// </summary>
    public interface IDataCollectionSettings : IDisposable
    {
        /// <summary>
        /// List of Items to be shown in a list.
        /// </summary>
        string[] Items { get; }

        /// <summary>
        /// Gets whether the control should be enabled/disabled.
        /// </summary>
        /// <value>
        /// The bool value of whether the control is enabled.
        /// </value>
        bool IsControlEnabled { get; }
        
        /// <summary>
        /// Determine whether a specified item is Check in the list.
        /// </summary>
        /// <param name="name">
        /// <see cref="System.String"/> containing name of item to be Check.
        /// </param>
        /// <returns>
        /// The checked status of item String.
        /// </returns>
        bool IsItemChecked(string name);

        /// <summary>
        /// Insert Settings type to the list.
        /// </summary>
        /// <param name="type">
        /// <see cref="Mimera.Htpd.MLC.DataType"/> containing type to add.
        /// </param>
        /// <param name="value">value of setting to insert</param>
        void InsertSettingType(Mimera.Htpd.MLC.DataType type, string value);

        /// <summary>
        /// Deletes the setting type with the given name from the list.
        /// </summary>
        /// <param name="name">Name of setting to delete.</param>
        void DeleteSettingType(string name);

        /// <summary>
        /// Add Settings.
        /// </summary>
        /// <param name="name">SettingName to add</param>
        void AddSetting(string name);

        /// <summary>
        /// Remove Settings.
        /// </summary>
        /// <param name="name">SettingName to remove</param>
        void RemoveSetting(string name);

        /// <summary>
        /// Occurs when [refresh].
        /// </summary>
        event EventHandler Refresh;
    }
}
