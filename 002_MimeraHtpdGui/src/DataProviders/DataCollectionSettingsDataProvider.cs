/*
 * Lists the experimental protocol's collection data types for a settings view, and reads or edits
 * which of them are enabled on the step chosen by SelectedStepIndex. Per-step reads and edits go
 * through CurrentStep, so SelectedStepIndex must be a valid index into the protocol's Steps before
 * they are used. Adding or deleting a type changes the protocol for all steps, marks the workspace
 * dirty, updates all states and refreshes. Per-step add and remove only mark the workspace dirty.
 */
using System;
using Mimera.Htpd.Gui.Component.ExperimentalProtocol;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{
    public class DataCollectionSettingsDataProvider : BaseDataProvider, IDataCollectionSettings, IDisposable
    {
        private int selectedStepIndex;

        public DataCollectionSettingsDataProvider(Workspace workspace)
        {
            Workspace = workspace;
        }

        #region IDataCollectionSettings Members

        /// <summary>
        /// Evaluates CurrentStep, so reading it fails if SelectedStepIndex is outside Steps. It is
        /// true only when the service allows data collection for that step's type.
        /// </summary>
        public bool IsControlEnabled => ExpProtocolService.IsDataCollectionPossible(CurrentStep.Type);

        public int SelectedStepIndex
        {
            get => selectedStepIndex;
            // No range check happens here; a bad index only surfaces when CurrentStep is next
            // read.
            set => selectedStepIndex = value;
        }

        /// <summary>
        /// Indexes Steps on every read, so it follows later changes to SelectedStepIndex or to the
        /// steps list.
        /// </summary>
        public ExpProtocolStep CurrentStep => Workspace.ExperimentalProtocol.Steps[selectedStepIndex];

        public string[] Items
        {
            get
            {
                // A new array is built on each read, with names in CollectionDataTypes order.
                var list = new System.Collections.Generic.List<string>();
                foreach (var t in Workspace.ExperimentalProtocol.CollectionDataTypes)
                {
                    list.Add(t.Name);
                }
                return list.ToArray();
            }
        }

        public bool IsItemChecked(string name)
        {
            return CurrentStep.IsDataCollectionEnabled(name);
        }

        /// <summary>
        /// The type is registered on the protocol before it is spread to the steps. The dirty flag
        /// and state update come before the refresh, so the refresh sees the updated state.
        /// </summary>
        public void InsertSettingType(DataType type, string value)
        {
            var dataType = new CollectionDataType(type, value);
            Workspace.ExperimentalProtocol.AddCollectionDataType(dataType);
            AddSettingToAllSteps(dataType);

            StateMachine.Instance.WorkspaceIsDirty = true;
            StateMachine.UpdateAllStates(Workspace);

            PerformRefresh();
        }

        /// <summary>
        /// The type is looked up by name, and removal from the protocol is left to the service.
        /// Then the dirty flag, state update and refresh follow, as in InsertSettingType.
        /// </summary>
        public void DeleteSettingType(string name)
        {
            CollectionDataType dataType = Workspace.ExperimentalProtocol.GetCollectionDataType(name);
            ExpProtocolService.DeleteDataTypeFromProtocol(Workspace, dataType);

            StateMachine.Instance.WorkspaceIsDirty = true;
            StateMachine.UpdateAllStates(Workspace);

            PerformRefresh();
        }

        /// <summary>
        /// Unlike InsertSettingType, this changes only the current step and runs no state update or
        /// refresh.
        /// </summary>
        public void AddSetting(string name)
        {
            CollectionDataType dataType = Workspace.ExperimentalProtocol.GetCollectionDataType(name);
            ExpProtocolService.AddDataTypeToProtocolStep(Workspace, CurrentStep, dataType);
            StateMachine.Instance.WorkspaceIsDirty = true;
        }

        public void RemoveSetting(string name)
        {
            CollectionDataType dataType = Workspace.ExperimentalProtocol.GetCollectionDataType(name);
            ExpProtocolService.RemoveDataTypeFromProtocolStep(Workspace, CurrentStep, dataType);
            StateMachine.Instance.WorkspaceIsDirty = true;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Nothing allocated, no disposable created.

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the dirty flag itself, so InsertSettingType sets it twice with no effect.
        /// </summary>
        private void AddSettingToAllSteps(CollectionDataType dataType)
        {
            ExpProtocolService.AddDataTypeToAllProtocolSteps(Workspace, dataType);
            StateMachine.Instance.WorkspaceIsDirty = true;
        }
    }
}
