namespace Mimera.Htpd.Gui.Component.TypeOfStudy
{
    /// <summary>
    /// One plate type of the plate type list.
    /// </summary>
    public class PlateTypeItem
    {
        public PlateTypeItem(string name, string articleNumber)
        {
            Name = name;
            ArticleNumber = articleNumber;
        }

        public string Name { get; }

        public string ArticleNumber { get; }
    }
}
