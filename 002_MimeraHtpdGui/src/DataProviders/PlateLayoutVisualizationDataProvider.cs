namespace Mimera.Htpd.Gui.DataProviders
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;
	using Mimera.Htpd.Gui.Component.PhysicalLayout;
	using Mimera.Htpd.MLC;
	using Mimera.Htpd.PDC;

	/// <summary>
	/// Provides plate layout visualization according to the current plate and current experimental design.
	/// </summary>
	public class PlateLayoutVisualizationDataProvider : IDisplayPlateLayout, IDisposable
	{
		/// <summary>
		/// Represents a factor type field visualization view.
		/// </summary>
		private class View
		{
			private string name;
			private bool isAllFactorsView;
			private Factor factor;
			private PropertyFieldType field;
			private int levels;

			/// <summary>
			/// Initializes a new instance of the <see cref="PlateLayoutVisualizationDataProvider.View"/> class.
			/// </summary>
			/// <param name="name">The name.</param>
			public View(string name)
			{
				this.name = name;
				// Factor and Field stay null for this view, so callers check IsAllFactorsView
				// before using them.
				this.isAllFactorsView = true;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PlateLayoutVisualizationDataProvider.View"/> class.
			/// </summary>
			/// <param name="name">The name.</param>
			/// <param name="factor">The factor.</param>
			/// <param name="field">The factor type field.</param>
			/// <param name="levels">The number of factor levels.</param>
			public View(string name, Factor factor, PropertyFieldType field, int levels)
			{
				this.name = name;
				this.factor = factor;
				this.field = field;
				this.levels = levels;
			}

			/// <summary>
			/// Gets the name.
			/// </summary>
			public string Name
			{
				get
				{
					return this.name;
				}
			}

			/// <summary>
			/// Gets the value indicating whether this instance represents an "all factors" view.
			/// </summary>
			public bool IsAllFactorsView
			{
				get
				{
					return this.isAllFactorsView;
				}
			}

			/// <summary>
			/// Gets the factor.
			/// </summary>
			public Factor Factor
			{
				get
				{
					return this.factor;
				}
			}

			/// <summary>
			/// Gets the factor type field.
			/// </summary>
			public PropertyFieldType Field
			{
				get
				{
					return this.field;
				}
			}

			/// <summary>
			/// Gets the number of factor levels.
			/// </summary>
			public int Levels
			{
				get
				{
					return this.levels;
				}
			}
		}

		private PlateType plateType;
		private ExpDesign design;
		private View[] views;
		private bool useGradientColor;
		private int selectedViewIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="PlateLayoutVisualizationDataProvider"/> class.
		/// </summary>
		/// <param name="plateType">The plate type.</param>
		/// <param name="design">The design.</param>
		public PlateLayoutVisualizationDataProvider(PlateType plateType, ExpDesign design)
		{
			if (plateType == null)
			{
				throw new ArgumentNullException("plateType");
			}

			this.plateType = plateType;
			this.design = design;

			// Order matters: SelectDefaultView reads views.Length, and ResetViewSettings reads the
			// selected view through CanUseGradientColor.
			this.UpdateViews();
			this.SelectDefaultView();
			this.ResetViewSettings();
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			// After this call, members that read views or plateType throw.
			this.plateType = null;
			this.design = null;
			this.views = null;
			this.AvailableViewsChanged = null;
			this.SelectedViewChanged = null;
			this.DisplaySettingsChanged = null;
		}

		/// <summary>
		/// Occurs when available views changed.
		/// </summary>
		public event EventHandler AvailableViewsChanged;

		/// <summary>
		/// Occurs when selected view changed.
		/// </summary>
		public event EventHandler SelectedViewChanged;

		/// <summary>
		/// Occurs when display settings changed.
		/// </summary>
		public event EventHandler DisplaySettingsChanged;

		/// <summary>
		/// Gets the number of views.
		/// </summary>
		public int ViewCount
		{
			get
			{
				return this.views.Length;
			}
		}

		/// <summary>
		/// Gets or sets the view index.
		/// </summary>
		/// <value>
		/// The view index.
		/// </value>
		public int SelectedView
		{
			get
			{
				return this.selectedViewIndex;
			}

			set
			{
				if (value != this.selectedViewIndex)
				{
					// The value must be -1 or a valid index into views. Members that index views
					// do not check the upper bound.
					this.selectedViewIndex = value;
					// The gradient setting returns to the new view's default without raising
					// DisplaySettingsChanged. Only SelectedViewChanged is raised.
					this.ResetViewSettings();
					this.OnSelectedViewChanged();
				}
			}
		}

		/// <summary>
		/// Gets the value indicating whether the selected view is valid.
		/// </summary>
		public bool IsSelectedViewValid
		{
			get
			{
				return this.selectedViewIndex >= 0;
			}
		}

		/// <summary>
		/// Gets the value indicating whether the selected view represents an "all factors" view.
		/// </summary>
		public bool SelectedViewIsAllFactors
		{
			get
			{
				if (!this.IsSelectedViewValid)
				{
					return false;
				}

				// A non-negative index is assumed to be within views.
				return this.views[this.selectedViewIndex].IsAllFactorsView;
			}
		}

		/// <summary>
		/// Gets the value indicating whether the current view allows to use a gradient color for visualization.
		/// </summary>
		public bool CanUseGradientColor
		{
			get
			{
				// The all-factors view colours wells by condition index, so gradient colouring is
				// only offered for single-factor views.
				return !this.SelectedViewIsAllFactors;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether to use a gradient color for visualization.
		/// </summary>
		public bool UseGradientColor
		{
			get
			{
				return this.useGradientColor;
			}

			set
			{
				if (value != this.useGradientColor)
				{
					this.useGradientColor = value;
					this.OnDisplaySettingsChanged();
				}
			}
		}

		/// <summary>
		/// Gets the condition count.
		/// </summary>
		public int ConditionCount
		{
			get
			{
				if (!this.IsSelectedViewValid)
				{
					throw new InvalidOperationException();
				}

				// For the all-factors view this is the number of condition tags in the full map.
				if (this.views[this.selectedViewIndex].IsAllFactorsView)
				{
					using (ExpConditionMap map = ExpConditionMap.CreateFullMap(this.design))
					{
						return map.ConditionTags.Length;
					}
				}

				return this.views[this.selectedViewIndex].Levels;
			}
		}

		/// <summary>
		/// Notifies that the selected plate layout has changed.
		/// </summary>
		public void NotifySelectedLayoutChanged()
		{
			// Views are not rebuilt here. Listeners are only told to refresh.
			this.OnAvailableViewsChanged();
		}

		/// <summary>
		/// Gets the view name.
		/// </summary>
		/// <param name="viewIndex">Index of the view.</param>
		/// <returns>The view name.</returns>
		public string GetViewName(int viewIndex)
		{
			return this.views[viewIndex].Name;
		}

		/// <summary>
		/// Gets the descriptions.
		/// </summary>
		/// <returns>The descriptions.</returns>
		public string[][] GetDescriptions()
		{
			string[][] descriptions = new string[this.plateType.Rows][];
			for (int r = 0; r < this.plateType.Rows; r++)
			{
				descriptions[r] = new string[this.plateType.Columns];
				for (int c = 0; c < this.plateType.Columns; c++)
				{
					// Start empty so AppendDescriptions can test Length and join several values
					// with line breaks.
					descriptions[r][c] = string.Empty; 
				}
			}

			// Without a design or a valid view, every well stays empty.
			if (this.design != null && this.selectedViewIndex >= 0)
			{
				if (this.views[this.selectedViewIndex].IsAllFactorsView)
				{
					foreach (View view in this.views)
					{
						// The all-factors view has no factor of its own and would fail in
						// AppendDescriptions.
						if (!view.IsAllFactorsView)
						{
							this.AppendDescriptions(view, descriptions);
						}
					}
				}
				else
				{
					this.AppendDescriptions(this.views[this.selectedViewIndex], descriptions);
				}
			}

			return descriptions;
		}

		/// <summary>
		/// Gets the condition numbers.
		/// </summary>
		/// <returns>The condition numbers.</returns>
		public int[][] GetConditionNumbers()
		{
			int[][] numbers = new int[this.plateType.Rows][];
			for (int r = 0; r < this.plateType.Rows; r++)
			{
				numbers[r] = new int[this.plateType.Columns];
				for (int c = 0; c < this.plateType.Columns; c++)
				{
					// -1 marks a well with no condition, so it gets no colour.
					numbers[r][c] = -1;
				}
			}

			if (this.design != null && this.selectedViewIndex >= 0)
			{
				if (this.views[this.selectedViewIndex].IsAllFactorsView)
				{
					// The map is disposed as soon as the numbers are copied out.
					using (ExpConditionMap map = ExpConditionMap.CreateFullMap(this.design))
					{
						AssignConditionNumbers(map, numbers);
					}
				}
				else
				{
					int placeholderId = this.views[this.selectedViewIndex].Factor.PlaceholderId;
					for (int r = 0; r < this.plateType.Rows; r++)
					{
						for (int c = 0; c < this.plateType.Columns; c++)
						{
							// GetLevel takes a 0-based row but a 1-based column, hence c + 1. A
							// null level leaves the well at -1.
							int? level = this.design.SelectedPlateLayout.GetLevel(placeholderId, r, c + 1);
							if (level != null)
							{
								// Adjust the level to point to the correct color for display
								numbers[r][c] = level.Value - 1;
							}
						}
					}
				}
			}

			return numbers;
		}

		/// <summary>
		/// Gets the color of the condition.
		/// </summary>
		/// <param name="colorNumber">The color number.</param>
		/// <returns>The condition color.</returns>
		public Color GetConditionColor(int colorNumber)
		{
			// colorNumber is either level - 1 from a single-factor view or a condition index from
			// the all-factors view.
			return ColorService.GetDiagramColor(colorNumber);
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Updates the views.
		/// </summary>
		private void UpdateViews()
		{
			List<View> list = new List<View>();
			if (this.design != null)
			{
				foreach (Factor factor in this.design.Factors)
				{
					// All fields of one factor share the level count of its placeholder.
					int levels = this.design.GetPlaceholder(factor.PlaceholderId).Levels;
					foreach (PropertyFieldType field in factor.Type.Fields)
					{
						string name = MassTableService.GetColumnName(factor, field);

						// Skip HIC values in case this is the corresponding Resin type (so the value is linked).
						if (this.plateType.Type == PhysicalPlateTypes.ResinScreening && name.StartsWith("resin volume", StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						// Skip linked values in case there is a resin type factor linked to the HICs.
						if (this.plateType.Type == PhysicalPlateTypes.None && name.StartsWith("resin type", StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						list.Add(new View(name, factor, field, levels));
					}
				}

				// The all-factors view is always last and is only added when there is a design.
				// Without a design the list is empty and the selection becomes -1.
				list.Add(new View("All factors"));
			}

			this.views = list.ToArray();
		}

		/// <summary>
		/// Selects the default view.
		/// </summary>
		private void SelectDefaultView()
		{
			if (this.views.Length > 0)
			{
				this.selectedViewIndex = 0;
			}
			else
			{
				this.selectedViewIndex = -1;
			}
		}

		/// <summary>
		/// Resets the view settings.
		/// </summary>
		private void ResetViewSettings()
		{
			this.useGradientColor = this.CanUseGradientColor;
		}

		/// <summary>
		/// Appends the descriptions.
		/// </summary>
		/// <param name="view">The view.</param>
		/// <param name="descriptions">The descriptions.</param>
		private void AppendDescriptions(View view, string[][] descriptions)
		{
			// A new service is created for each view. In the all-factors view that means one per
			// factor field.
			using (FactorLevelService service = new FactorLevelService(this.design))
			{
				int placeholderId = view.Factor.PlaceholderId;

				// Scan all relevant wells on the current target plate.
				for (int r = 0; r < this.plateType.Rows; r++)
				{
					for (int c = 0; c < this.plateType.Columns; c++)
					{
						string value = null;

						// Get the current factor level.
						int? level = this.design.SelectedPlateLayout.GetLevel(placeholderId, r, c + 1);

						// The branch depends on which root factors the service reports. Linked
						// values need the root factor's level in the same well as well as the
						// view's own level.
						if (service.HasRootFactor && service.HasHICRootFactor)
						{
							// This checks the design's required plate type, not
							// this.plateType.Type as UpdateViews does.
							if (this.design.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
							{
								// In Resin Screen designs, a BIOA-derived factor may be based on Order and HIC Order Nr.
								// To show the correct HIC volume, we need to double-lookup the respective indices.
								int? rootLevel = this.design.SelectedPlateLayout.GetLevel(service.RootFactor.PlaceholderId, r, c + 1);
								int? indexLevel = this.design.SelectedPlateLayout.GetLevel(service.RootFactorInHicDesign.PlaceholderId, r, c + 1);

								// All three levels must be present. Otherwise value stays null and
								// the well keeps what earlier views wrote.
								if (level != null && rootLevel != null && indexLevel != null)
								{
									value = service.GetValue(view.Factor, view.Field.Index, rootLevel.Value, level.Value, ValueFormat.ForDisplay, indexLevel.Value);
								}
							}
							else
							{
								// In HIC Screen designs, a BIOA-derived factor may be based on Order and Resin Order Nr.
								// To show the correct Resin type, we need to double-lookup the respective indices.
								int? rootLevel = this.design.SelectedPlateLayout.GetLevel(service.RootFactor.PlaceholderId, r, c + 1);

								if (level != null && rootLevel != null)
								{
									value = service.GetValue(view.Factor, view.Field.Index, rootLevel.Value, level.Value, ValueFormat.ForDisplay);
								}
							}
						}
						else if (service.HasRootFactor && !service.HasHICRootFactor)
						{
							// Get the order Nr.
							int? orderLevel = this.design.SelectedPlateLayout.GetLevel(service.RootFactor.PlaceholderId, r, c + 1);

							if (level != null && orderLevel != null)
							{
								// Appends the value of the plate's current factor type.
								// If the underlying factor level set is a link to another one, the display value is derived by lookup.
								value = service.GetValue(view.Factor, view.Field.Index, orderLevel.Value, level.Value, ValueFormat.ForDisplay);
							}
						}
						else if (level != null)
						{
							// Appends the value of the plate's current factor type.
							value = service.GetValue(view.Factor, view.Field.Index, level.Value, ValueFormat.ForDisplay);
						}

						// Only set the value when there is anything to show.
						// This is for links that don't point anywhere.
						if (!string.IsNullOrEmpty(value))
						{
							if (descriptions[r][c].Length > 0)
							{
								// In the all-factors view each factor field adds one line, in view
								// order.
								descriptions[r][c] = descriptions[r][c] + Environment.NewLine + value;
							}
							else
							{
								descriptions[r][c] = value;
							}
						}
					}
				}
			}
		}

		private static void AssignConditionNumbers(ExpConditionMap map, int[][] conditions)
		{
			int r = conditions.Length;
			if (r > 0)
			{
				int c = conditions[0].Length;
				// Each index i is the condition number later passed to GetConditionColor.
				for (int i = 0; i < map.ConditionTags.Length; i++)
				{
					string[] wells = map.GetWellsByConditionTag(map.ConditionTags[i]);
					foreach (string well in wells)
					{
						int rowIndex = well[0] - 'A';
						// A well name is a row letter followed by a 1-based column number, so
						// "B12" gives rowIndex 1 and colIndex 11. Wells outside the plate's rows
						// or columns are skipped.
						int colIndex = int.Parse(well.Substring(1), CultureInfo.InvariantCulture) - 1;
						if (rowIndex < r && colIndex < c)
						{
							// The condition number is the tag's position in ConditionTags. If a
							// well is listed under several tags, the last tag wins.
							conditions[rowIndex][colIndex] = i;
						}
					}
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="AvailableViewsChanged"/> event.
		/// </summary>
		private void OnAvailableViewsChanged()
		{
			if (this.AvailableViewsChanged != null)
			{
				this.AvailableViewsChanged.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the <see cref="SelectedViewChanged"/> event.
		/// </summary>
		private void OnSelectedViewChanged()
		{
			if (this.SelectedViewChanged != null)
			{
				this.SelectedViewChanged.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the <see cref="DisplaySettingsChanged"/> event.
		/// </summary>
		private void OnDisplaySettingsChanged()
		{
			if (this.DisplaySettingsChanged != null)
			{
				this.DisplaySettingsChanged.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
