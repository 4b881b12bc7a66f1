namespace Mimera.Htpd.Gui.DataProviders
{
	using System;
	using System.Collections.Generic;
	using Mimera.Htpd.Gui.Component.TypeOfStudy;
	using Mimera.Htpd.MLC;

	/// <summary>
	/// Provides access to the plate type selection data
	/// </summary>
	public class PlateTypeSelectionDataProvider : BaseDataProvider, IPlateTypeSelection
	{
		private int selectedCategoryIndex;
		private int selectedPlateTypeIndex;
		private int selectedStudyIndex;

		/// <summary>
		/// Initializes a new instance of the PlateTypeSelectionDataProvider class
		/// </summary>
		/// <param name="workspace">The workspace to use</param>
		public PlateTypeSelectionDataProvider(Workspace workspace)
		{
			Workspace = workspace;

			// select default study
			this.selectedStudyIndex = 0;

			if (Workspace.Study != null)
			{
				StudyType[] studyTypes = Mimera.Htpd.PDC.StudyTypeRepository.StudyTypes();

				for (int i = 0; i < studyTypes.Length; i++)
				{
					if (Workspace.Study.Name.Equals(studyTypes[i].Name))
					{
						this.selectedStudyIndex = i;
						break;
					}
				}
			}

			if (Workspace.PlateType == null)
			{
				// With no plate type in the workspace, a default is picked and the state is marked
				// as having a plate type. The state is flagged dirty so the default gets saved.
				this.SetDefaultPlateIndex();
				StateMachine.Instance.ChangeState(new State(StateProperty.PlateTypeExists, true));
				this.IsDirty = true;
			}
			else
			{
				List<string> categories = new List<string>(workspace.PlateType.PlateCategories);

				string[] supplierCategories = this.Categories;

				for (int i = 0; i < supplierCategories.Length; i++)
				{
					if (categories.Contains(supplierCategories[i]))
					{
						// The first supplier category that the plate type belongs to is selected.
						// If none matches, index 0 is kept.
						this.selectedCategoryIndex = i;
						break;
					}
				}

				PlateTypeItem[] items = this.PlateTypes;

				for (int i = 0; i < items.Length; i++)
				{
					if (Workspace.PlateType.Code == items[i].ArticleNumber)
					{
						// There is no break here, so the last matching article number wins.
						this.selectedPlateTypeIndex = i;
					}
				}
			}
		}

		/// <summary>
		/// Gets the index of the currently selected plate type
		/// </summary>
		/// <returns>The index of the currently selected plate type</returns>
		public int SelectedPlateTypeIndex 
		{
			get 
			{
				return this.selectedPlateTypeIndex;
			}
			set
			{
				// When the workspace has no plate type, reselecting the same index still marks the
				// provider dirty.
				if (this.selectedPlateTypeIndex != value || this.Workspace.PlateType == null)
				{
					this.selectedPlateTypeIndex = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets the currently selected plate type
		/// </summary>
		/// <returns>The currently selected plate type</returns>
		public PlateType SelectedPlateType
		{
			get 
			{
				return Mimera.Htpd.PDC.PlateTypeRepository.GetPlateTypeByCode(this.PlateTypes[this.selectedPlateTypeIndex].ArticleNumber);
			}
		}

		/// <summary>
		/// Gets or sets the index of the currently selected category
		/// </summary>
		public int SelectedCategoryIndex
		{
			get 
			{
				return this.selectedCategoryIndex;
			}
			set
			{
				if (this.selectedCategoryIndex != value)
				{
					this.selectedCategoryIndex = value;
					this.SetDefaultPlateIndex();
					this.IsDirty = true;
				}

				// CategoryChanged is raised even when the index did not change.
				this.PerformCategoryChanged();
			}
		}

		/// <summary>
		/// Gets the list of categories on the current supplier
		/// </summary>
		public string[] Categories
		{
			get
			{
				string[] categories = PDC.PlateTypeRepository.GetPlateTypeCategories(PDC.StudyTypeRepository.StudyTypes()[this.selectedStudyIndex]);

				return categories;
			}
		}

		/// <summary>
		/// Gets the list of plate types for the current category
		/// </summary>
		public PlateTypeItem[] PlateTypes
		{
			get
			{
				// Both lists are recomputed from the repositories on each access. The indices must
				// stay within the current study's categories and plate types.
				string selectedCategoryName = Categories[this.selectedCategoryIndex];
				List<PlateTypeItem> items = new List<PlateTypeItem>();

				foreach (PlateType pt in PDC.PlateTypeRepository.GetPlateTypes(PDC.StudyTypeRepository.StudyTypes()[this.selectedStudyIndex], selectedCategoryName))
				{
					PlateTypeItem item = new PlateTypeItem(pt.Name, pt.Code);
					items.Add(item);
				}

				// Items are ordered by article number and then by name, both ignoring case. Stored
				// indices refer to this order.
				items.Sort(delegate(PlateTypeItem i1, PlateTypeItem i2) 
				{
					int result = string.Compare(i1.ArticleNumber, i2.ArticleNumber, StringComparison.OrdinalIgnoreCase);

					if (result == 0)
					{
						return string.Compare(i1.Name, i2.Name, StringComparison.OrdinalIgnoreCase);
					}

					return result;
				});

				return items.ToArray();
			}
		}

		/// <summary>
		/// Fires when the plate type category changes
		/// </summary>
		public event EventHandler CategoryChanged;

		/// <summary>
		/// Fires when the selected type of study changes
		/// </summary>
		public event EventHandler ApplicationChanged;

		/// <summary>
		/// Notify the data provider that the study combo box changed selection with the given index.
		/// This forces changes to plate supplier and plate type accordingly.
		/// </summary>
		/// <param name="index">The index of the selected type of study</param>
		public void StudyChanged(int index)
		{
			this.selectedStudyIndex = index;

			// force category to "correct value" when switching studies
			if (this.SelectedCategoryIndex >= this.Categories.Length)
			{
				this.SelectedCategoryIndex = this.Categories.Length - 1;
			}
			
			// dont modify plate index when the workspace is loading
			if (!StateMachine.Instance.IsLoading)
			{
				this.SetDefaultPlateIndex();
			}

			if (ApplicationChanged != null)
			{
				ApplicationChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Checks whether the plate with the given index supports the application with the given index
		/// </summary>
		/// <param name="index">The index of the plate</param>
		/// <param name="applicationType">The index of the application</param>
		/// <returns>True if the plate supports the application, otherwise false</returns>
		public bool SupportsApplicationType(int index, PhysicalPlateTypes applicationType)
		{
			return PDC.PlateTypeRepository.GetPlateTypeByCode(PlateTypes[index].ArticleNumber).Type == applicationType;
		}

		/// <summary>
		/// Apply selection to workspace.
		/// </summary>
		/// <returns>true if sucessful, otherwise false</returns>
		public override bool SaveToWorkspace()
		{
				PlateType selectedPlateType = 
					Mimera.Htpd.PDC.PlateTypeRepository.GetPlateTypeByCode(this.PlateTypes[this.selectedPlateTypeIndex].ArticleNumber);

				if (Workspace.PlateType != null && 
					Workspace.PlateType.Code == selectedPlateType.Code)
				{
					// Returns false when the selection matches the workspace plate type, meaning
					// nothing was changed.
					return false;
				}

			Workspace.PlateType = selectedPlateType;

			return true;
		}

		private void SetDefaultPlateIndex()
		{
			string studyName = Mimera.Htpd.PDC.StudyTypeRepository.StudyTypes()[this.selectedStudyIndex].Name;

			if (studyName.Equals("elution study", StringComparison.OrdinalIgnoreCase) ||
				studyName.Equals("wash study", StringComparison.OrdinalIgnoreCase))
			{
				// For elution and wash studies, the second plate type is the default when there is
				// more than one.
				this.selectedPlateTypeIndex = this.PlateTypes.Length > 1 ? 1 : 0;
			}
			else
			{
				this.selectedPlateTypeIndex = 0;
			}
		}

		private void PerformCategoryChanged()
		{
			if (CategoryChanged != null)
			{
				CategoryChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Dispose unmanaged resources
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				CategoryChanged = null;
			}

			// The base Dispose is not called, and ApplicationChanged is left subscribed.
			disposed = true;
		}
	}
}
