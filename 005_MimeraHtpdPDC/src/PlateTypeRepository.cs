using System.Collections.Generic;
using Mimera.Htpd.DMC;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
	public static class PlateTypeRepository
	{
		private static List<PlateType> plateTypes;

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>
		/// The count.
		/// </value>
		public static int Count
		{
			get
			{
				// The list is loaded lazily from the templates folder on first access; after that
				// it is never reloaded unless RefreshPlateTypes is called.
				if (plateTypes == null)
				{
					RefreshPlateTypes();
				}
				return plateTypes.Count;
			}
		}

		/// <summary>
		/// Gets all plate type categories supported by a study type.
		/// </summary>
		/// <param name="study">
		/// The study.
		/// </param>
		/// <returns>
		/// All supported plate type categories with non duplicate values.
		/// </returns>
		public static string[] GetPlateTypeCategories(StudyType study)
		{
			var list = new List<string>();
			foreach (PlateType plateType in GetPlateTypes(study))
			{
				foreach (string category in plateType.PlateCategories)
				{
					// Categories shared by several plate types are listed once and sorted, so the
					// order does not depend on file order.
					if (!list.Contains(category))
					{
						list.Add(category);
					}
				}
			}
			list.Sort();
			return list.ToArray();
		}

		/// <summary>
		/// Gets all plate types suppported by a study type.
		/// </summary>
		/// <param name="study">
		/// The study.
		/// </param>
		/// <returns>
		/// All supported plate types.
		/// </returns>
		public static PlateType[] GetPlateTypes(StudyType study)
		{
			if (plateTypes == null)
			{
				RefreshPlateTypes();
			}
			var list = new List<PlateType>();
			// A null study gives an empty array rather than all plate types.
			if (study != null)
			{
				PhysicalPlateTypes supportedPlateTypes = study.SupportedPlateTypes;
				foreach (PlateType plateType in plateTypes)
				{
					// A plate type is supported only when all of its flag bits are among the
					// study's supported plate types.
					if ((supportedPlateTypes & plateType.Type) == plateType.Type)
					{
						list.Add(plateType);
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Gets all plate types belonging to a specified plate category supported by a study
		/// type.
		/// </summary>
		/// <param name="study">
		/// The study.
		/// </param>
		/// <param name="category">
		/// The plate category.
		/// </param>
		/// <returns>
		/// All supported plate types, that is, those that also belong to the given plate category
		/// </returns>
		public static PlateType[] GetPlateTypes(StudyType study, string category)
		{
			var list = new List<PlateType>();
			if (study != null)
			{
				foreach (PlateType plateType in GetPlateTypes(study))
				{
					if (plateType.BelongsToCategory(category))
					{
						list.Add(plateType);
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Gets the plate type by code.
		/// </summary>
		/// <param name="code">
		/// The code.
		/// </param>
		/// <returns>
		/// The plate type or null if no plate type with that code exists.
		/// </returns>
		public static PlateType GetPlateTypeByCode(string code)
		{
			if (plateTypes == null)
			{
				RefreshPlateTypes();
			}
			foreach (PlateType plateType in plateTypes)
			{
				// Uses ordinal string equality; the first match in load order wins when codes
				// repeat.
				if (plateType.Code == code)
				{
					return plateType;
				}
			}
			return null;
		}

		/// <summary>
		/// Creates a plate template object referring to a plate for further editing.
		/// </summary>
		/// <param name="filePath">
		/// The file name.
		/// </param>
		/// <returns>
		/// The plate type.
		/// </returns>
		public static PlateType GetPlateTypeFromFile(string filePath)
		{
			return GeneratePlateType(filePath);
		}

		/// <summary>
		/// Rereads all the files in the system, updating the plate types supported in the plate
		/// repository.
		/// </summary>
		public static void RefreshPlateTypes()
		{
			// Replaces the whole list, so plate types added in memory through Add are discarded on
			// refresh.
			plateTypes = new List<PlateType>();
			foreach (string filePath in TemplateBroker.GetPlateTypeFiles(ConfigDataLocation.BasePath + "\\templates\\"))
			{
				PlateType plateType = GeneratePlateType(filePath);
				// Files that do not yield a plate type are skipped instead of stopping the load.
				if (plateType != null)
				{
					plateTypes.Add(plateType);
				}
			}
		}

		/// <summary>
		/// Adds plate type in memory if not a duplicate, accessible to user for selection
		/// </summary>
		public static void Add(PlateType plateType)
		{
			if (plateTypes == null)
			{
				RefreshPlateTypes();
			}
			foreach (PlateType pType in plateTypes)
			{
				// Duplicates are judged by Name, case sensitively; a duplicate is ignored quietly,
				// not replaced.
				if (pType.Name.Equals(plateType.Name))
				{
					return;
				}
			}
			plateTypes.Add(plateType);
		}

		/// <summary>
		/// Generates a plate type from a file.
		/// </summary>
		/// <param name="filePath">
		/// The file name.
		/// </param>
		/// <returns>
		/// The plate type.
		/// </returns>
		private static PlateType GeneratePlateType(string filePath)
		{
			PlateType plateType = TemplateBroker.GetPlateType(filePath);
			if (plateType == null)
			{
				return null;
			}
			// The factor and properties are read from the same file after the base type loads, so
			// each plate type brings its own property values.
			plateType.Factor = SerializationService.ReadFactorFromPlate(filePath);
			foreach (string propertyName in TemplateBroker.GetPlateProperties(filePath))
			{
				Property property = PropertyTypeRepository.CreateProperty(propertyName);
				TemplateBroker.LoadPlatePropertyValues(property, filePath);
				plateType.Properties.Add(property);
			}
			return plateType;
		}
	}
}
