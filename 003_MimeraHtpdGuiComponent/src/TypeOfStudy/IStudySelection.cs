namespace Mimera.Htpd.Gui.Component.TypeOfStudy
{
    using System;

    /// <summary>
    /// StudyDescription takes a position in Studies, the same list SelectedStudy selects from.
    /// </summary>
    public interface IStudySelection : IDisposable
    {
        /// <summary>
        /// Gets the Examples.
        /// </summary>
        string[] Studies { get; }

        /// <summary>
        /// Gets Study Description.
        /// </summary>
        /// <param name="index">
        /// The index in list of Studies.
        /// </param>
        /// <returns>
        /// The study description.
        /// </returns>
        string StudyDescription(int index);

        /// <summary>
        /// Gets / Sets a SelectedStudy.
        /// </summary>
        int SelectedStudy { get; set; }
    }
}
