#region Using directives


#endregion

namespace Mimera.Htpd.Gui.Component.PhysicalLayout
{
/// <summary>
/// A structure class containing one plate layout item.
/// </summary>
  public struct PlateLayoutItem
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public PlateLayoutItem( string name, string description)
    {
      // As a struct, each assignment copies both fields, and a default instance has null Name and
      // Description.
      Name = name;
      Description = description;
    }
    /// <summary>
    /// The name of the Plate.
    /// </summary>
    public string Name;
    /// <summary>
    /// The description of the plate.
    /// </summary>
    public string Description;
  } //struct



} //namespace
