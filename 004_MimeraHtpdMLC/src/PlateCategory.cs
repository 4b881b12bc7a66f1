/*
 * Pairs a list of plate category names with a list of study types, both created empty and
 * replaceable through their setters. FindPlateCategory answers whether a name is among the
 * category names.
 */
using System;
using System.Collections.Generic;

namespace Mimera.Htpd.MLC
{
    public class PlateCategory
    {
        private List <string> plateCategoryNames;
        private List<StudyType> plateStudyTypes;

        public PlateCategory()
        {
          plateCategoryNames = new List <string> ();
          plateStudyTypes = new List<StudyType> ();
        }

        public List<String> Platecategories
        {
           get { return plateCategoryNames; }
           set { plateCategoryNames = value; }
        }
        public List<StudyType> PlateStudyTypes
        {
           get { return plateStudyTypes; }
           set { plateStudyTypes = value ;}
        }
       
        public bool FindPlateCategory(String PlateCategoryName)
        {
            // Each name is matched with string.Equals, which is ordinal and case-sensitive, so
            // "Plate" does not match "plate". A null argument returns false, but a null entry in
            // the list throws.
            foreach (var categoryName in plateCategoryNames)
            {
                if (categoryName.Equals(PlateCategoryName))
                    return true;
            }
            return false;
        }
    }
}
