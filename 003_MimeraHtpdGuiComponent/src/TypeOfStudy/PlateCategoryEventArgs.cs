#region Using directives

using System;

#endregion

namespace Mimera.Htpd.Gui.Component.TypeOfStudy
{
  /// <summary>
  /// Class for passing an argument on a plate category.
  /// </summary>
  public class PlateCategoryEventArgs : EventArgs
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public PlateCategoryEventArgs(string category)
    {
      // The category is stored as given, and null is not checked.
      selectedCategory = category;
    }

    #region Public read-only properties

    /// <summary>
    /// Returns the selected category.
    /// </summary>
    public string SelectedCategory
    {
      get { return selectedCategory; }
    }

    #endregion
   
    #region Private variables

    /// <summary>
    /// Readonly, so handlers all see the category fixed at construction.
    /// </summary>
    private readonly string selectedCategory;
    
    #endregion

  } // class

} // namespace
