/*
 * Holds one replaceable list of PlateCategory entries, created empty in the constructor so callers
 * can add to it at once.
 */
using System.Collections.Generic;

namespace Mimera.Htpd.MLC
{
    public class PlateCategoriesStudyTypes
    {
        private List<PlateCategory> plateCategories;

        /// <summary>
        /// Constructs a plate categeory study
        /// </summary>
        public PlateCategoriesStudyTypes()
        {
            PlateCategories = new List<PlateCategory>();
        }

        public List<PlateCategory> PlateCategories
        {
            get
            {
                return plateCategories;
            }
            set
            {
                // Keeps the given reference without copying it, so later changes to the caller's
                // list show here, and null replaces the empty list.
                plateCategories = value;
            }
        }
     
    }
}
