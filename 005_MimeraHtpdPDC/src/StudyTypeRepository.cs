using System;
using Mimera.Htpd.DMC;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// The study types and plate-category mappings, read once and cached.
	/// </summary>
	public static class StudyTypeRepository
	{
		private static StudyType[] studyTypes;
		private static PlateCategoriesStudyTypes plateCategoriesStudyTypes;

		/// <summary>
		/// Gets the study types sorted by name; callers keep positions in this array.
		/// </summary>
		public static StudyType[] StudyTypes()
		{
			if (studyTypes == null)
			{
				StudyType[] types = DataConfigBroker.GetStudyTypes(ConfigDataLocation.BasePath + "\\StudyTypes.xml");
				Array.Sort(types);
				studyTypes = types;
			}
			return studyTypes;
		}

		public static PlateCategoriesStudyTypes GetPlateCategoryStudyType()
		{
			if (plateCategoriesStudyTypes == null)
			{
				plateCategoriesStudyTypes = DataConfigBroker.GetPlateCategoryMappings(ConfigDataLocation.BasePath + "\\PlateCategoryStudyTypes.xml");
			}
			return plateCategoriesStudyTypes;
		}
	}
}
