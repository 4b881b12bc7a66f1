using Mimera.Htpd.Gui.Component.PhysicalLayout;
using Mimera.Htpd.MLC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mimera.Htpd.Gui.DataProviders
{
    /// <summary>
    /// Data provider for plate layout selection controls.
    /// </summary>
    public class PlateLayoutSelectionDataProvider : ISelectPlateLayout, IDisposable
    {
        private PlateType plateType;
        private ExpDesign design;
        private PlateLayout[] selectableLayouts;
        private const string AiexResinCaptoQ = "Capto Q";
        private const string AiexResinCaptoD = "Capto DEAE";
        private const string AiexResinCaptoSeparose = "Q Sepharose Fast Flow";
        private const string AiexResinCaptoadhere = "Capto adhere";
        private const string AiexResinCaptoadhereImpRes = "Capto adhere ImpRes";
        private const string HicCategoryHigh = "Screening HIC high hydrophobicity";
        private const string HicCategoryLow = "Screening HIC low hydrophobicity";

        /// <summary>
        /// Constructs a new data provider.
        /// </summary>
        /// <param name="plateType">The plate type to create a selection control for.</param>
        /// <param name="design">The design used for the selection.</param>
        public PlateLayoutSelectionDataProvider(PlateType plateType, ExpDesign design)
        {
            // Only the plate type is required. A null design is accepted and yields no selectable
            // layouts.
            if (plateType == null)
            {
                throw new ArgumentNullException("plateType");
            }

            this.plateType = plateType;
            this.design = design;
            // The selectable list is built once, here. Later changes to the design's layouts are
            // not reflected.
            this.UpdateSelectableLayouts();
        }

        /// <summary>
        /// Subclasses should override this method to dispose all managed and unmanaged resources.
        /// </summary>
        /// <param name="disposing">Should be true only when called from the public Dispose method.</param>
        protected virtual void Dispose(bool disposing)
        {
            // After disposal, SelectedLayout reads -1 and its setter throws. LayoutCount and the
            // name lookups still work, because the layout array is kept. Dropping the handlers
            // releases the subscribers.
            plateType = null;
            design = null;
            SelectedLayoutChanged = null;
        }

        /// <summary>
        /// An event that is raised when the selected layout has been changed.
        /// This event is never triggered directly by the user interface.
        /// </summary>
        public event EventHandler SelectedLayoutChanged;

        /// <summary>
        /// The number of possible plate layouts to select from.
        /// </summary>
        public int LayoutCount
        {
            get { return selectableLayouts.Length; }
        }

        /// <summary>
        /// The index into the set of possible layouts that represents the currently selected layout.
        /// Note that all the layouts that matches the plate pattern can be accessed via
        /// <code>GetName</code> and <code>GetDescription</code>
        /// in order to build up e.g. an ISelectPlateLayout user interface.
        /// The index is in the first place used to retrieve name and description.
        /// Lastly the selected layout will be updated in the ExpDesign.
        /// </summary>
        public int SelectedLayout
        {
            get
            {
                return this.GetSelectedLayoutIndex();
            }

            set
            {
                // With no design there is nothing to store the selection in, although the getter
                // still returns -1.
                if (design == null)
                {
                    throw new InvalidOperationException();
                }

                // Assigning the index already selected neither updates the design nor raises the
                // event. The value is not range-checked, so an out-of-range index throws from the
                // array access.
                if (value != this.GetSelectedLayoutIndex())
                {
                    design.SelectedPlateLayout = selectableLayouts[value];

                    this.OnSelectedLayoutChanged();
                }
            }
        }

        /// <summary>
        /// Gets the name that will be displayed to the user for the layout specified by the layoutIndex.
        /// </summary>
        /// <param name="layoutIndex">The index of the layout to obtain information for.</param>
        /// <returns>A human readable string description of the layout.</returns>
        public string GetName(int layoutIndex)
        {
            // Resin substitution applies only to a plate type with exactly one category and a
            // factor. Anything else falls through to the stored layout name.
            if (plateType != null && plateType.PlateCategories != null && plateType.Factor != null && plateType.PlateCategories.Length == 1)
            {
                // Single-category plates that are not HIC screening plates show the stored name
                // unchanged.
                if (plateType.PlateCategories[0] != HicCategoryHigh && plateType.PlateCategories[0] != HicCategoryLow)
                {
                    return selectableLayouts[layoutIndex].Name;
                }

                string templateLayoutName = selectableLayouts[layoutIndex].Name;
                // Only indices 1 through Factor.Levels get a resin substituted, using the factor
                // value at that same index. Index 0 and higher indices keep the stored name.
                if (layoutIndex > 0 && layoutIndex <= plateType.Factor.Levels && layoutIndex >= 1)
                {
                    foreach (PropertyFieldType fieldType in plateType.Factor.Type.Fields)
                    {
                        if (fieldType.Name.Contains("Resin type"))
                        {
                            string resinType = plateType.Factor.GetValue("Resin type", layoutIndex);
                            if (templateLayoutName.Contains(AiexResinCaptoQ))
                            {
                                templateLayoutName = templateLayoutName.Replace(AiexResinCaptoQ, resinType);
                            }
                            // Order matters: "Capto adhere ImpRes" is replaced before "Capto
                            // adhere". Reversed, "Capto adhere ImpRes" would become the resin
                            // value followed by " ImpRes".
                            else if (templateLayoutName.Contains(AiexResinCaptoadhereImpRes))
                            {
                                templateLayoutName = templateLayoutName.Replace(AiexResinCaptoadhereImpRes, resinType);
                            }
                            else if (templateLayoutName.Contains(AiexResinCaptoadhere))
                            {
                                templateLayoutName = templateLayoutName.Replace(AiexResinCaptoadhere, resinType);
                            }
                            else if (templateLayoutName.Contains(AiexResinCaptoD))
                            {
                                templateLayoutName = templateLayoutName.Replace(AiexResinCaptoD, resinType);
                            }
                            else if (templateLayoutName.Contains(AiexResinCaptoSeparose))
                            {
                                templateLayoutName = templateLayoutName.Replace(AiexResinCaptoSeparose, resinType);
                            }
                        }
                    }
                }

                return templateLayoutName;
            }

            //Default
            return selectableLayouts[layoutIndex].Name;
        }

        /// <summary>
        /// Gets the description that will be displayed to explain the details
        /// of the layout specified by the layoutIndex.
        /// </summary>
        /// <param name="layoutIndex">The index of the layout to obtain information for.</param>
        /// <returns>A human readable description of the layout.</returns>
        public string GetDescription(int layoutIndex)
        {
            return selectableLayouts[layoutIndex].Description;
        }

        /// <summary>
        /// Disposes this data provider object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the selectable plate layouts that match the plate type.
        /// </summary>
        private void UpdateSelectableLayouts()
        {
            List<PlateLayout> layoutList = new List<PlateLayout>();
            // A null design leaves the list empty, so LayoutCount is 0 and SelectedLayout reads
            // -1.
            if (design != null)
            {
                foreach (PlateLayout layout in design.PlateLayouts)
                {
                    if (layout.HasPlaceholderMatchingPattern(this.plateType.Pattern))
                    {
                        layoutList.Add(layout);
                    }
                }
            }

            this.selectableLayouts = layoutList.ToArray();
        }

        /// <summary>
        /// Gets the index in the selectable layout list of the currently selected
        /// layout as given by the design, if any.
        /// </summary>
        /// <returns>An index from 0 to LayoutCount - 1 or -1 if no such match could be found.</returns>
        private int GetSelectedLayoutIndex()
        {
            if (design != null && design.SelectedPlateLayout != null)
            {
                for (int i = 0; i < selectableLayouts.Length; i++)
                {
                    // Layouts are matched by name, not by reference. If two selectable layouts
                    // share a name, the first one wins.
                    if (selectableLayouts[i].Name.Equals(design.SelectedPlateLayout.Name))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Raises the SelectedLayoutChanged event.
        /// </summary>
        private void OnSelectedLayoutChanged()
        {
            // Raised only from the setter, after the design already holds the new layout.
            if (this.SelectedLayoutChanged != null)
            {
                this.SelectedLayoutChanged(this, EventArgs.Empty);
            }
        }
    }
}
