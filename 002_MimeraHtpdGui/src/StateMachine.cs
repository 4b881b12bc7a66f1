/*
 * Keeps one process-wide set of boolean flags, one per StateProperty value, along with a
 * workspace-dirty flag and the culture captured when the instance is built. UpdateAllStates asks a
 * ValidationService about a workspace and passes ten results to the batch ChangeState. That call
 * replaces the matching flags and raises StateChanged once for the whole batch, whereas the
 * single-state ChangeState raises it on every call. Reset sets every flag to false without raising
 * any event.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui
{
    public class StateMachine
    {
        #region Variables

        /// <summary>
        /// Created on the first read of Instance and kept for the rest of the process.
        /// </summary>
        private static StateMachine instance;
        private bool isLoading = false;
        /// <summary>
        /// Holds at most one State per property, because UpdateState removes the old entry before
        /// appending. As a result, updated entries move to the end of the list.
        /// </summary>
        private readonly List<State> stateList;
        private bool workspaceIsDirty = false;
        private CultureInfo originalCulture;

        #endregion

        private StateMachine()
        {
            stateList = new List<State>();
            Reset();
            // Captured after Reset, so it is the culture of whichever thread first reads Instance.
            originalCulture = Thread.CurrentThread.CurrentCulture;
        }

        #region Properties

        public static StateMachine Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StateMachine();
                }

                return instance;
            }
        }

        public CultureInfo OriginalCulture
        {
            get { return originalCulture; }
            set { originalCulture = value; }
        }

        /// <summary>
        /// Rebuilds the list with one false entry for each enum value, so GetState returns false
        /// for everything until new states arrive.
        /// </summary>
        public void Reset()
        {
            stateList.Clear();

            foreach (StateProperty property in Enum.GetValues(typeof(StateProperty)))
            {
                stateList.Add(new State(property, false));                
            }
        }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
            }
        }
        
        public State[] States
        {
            get
            {
                // A new array is built on each read, so changing the array does not change the
                // list.
                return stateList.ToArray();
            }
        }

        public bool WorkspaceIsDirty
        {
            get
            {
                return workspaceIsDirty;
            }
            set
            {
                workspaceIsDirty = value;
                // Fires on every assignment, even when the value is the same as before.
                PerformDirtyChanged();
            }
        }

        #endregion

        #region Events

        public event EventHandler StateChanged;
        public event EventHandler DirtyChanged;

        #endregion

        #region Functions

        public void ChangeState(State state)
        {
            UpdateState(state, true);
        }
        
        /// <summary>
        /// Applies all entries first and then raises StateChanged once, so handlers see the whole
        /// batch at the same time.
        /// </summary>
        public void ChangeState(State[] states)
        {
            // No point in doing anything if \states\ is empty.
            if (0 == states.Length)
            {
                return;
            }

            foreach (State state in states)
            {
                UpdateState(state, false);
            }

            PerformUpdateEvent();
        }

        /// <summary>
        /// Uses a linear search and returns false for a property with no entry.
        /// </summary>
        public bool GetState(StateProperty property)
        {
            foreach (State state in stateList)
            {
                if (state.Property == property)
                    return state.Value;
            }
            return false;
        }

        /// <summary>
        /// Any StateProperty that is not queried here keeps its earlier value. The service is
        /// disposed before the results are applied to the singleton.
        /// </summary>
        public static void UpdateAllStates(Workspace workspace)
        {
            List<State> states = new List<State>();
            using (ValidationService srv = new ValidationService(workspace))
            {
                states.Add(new State(StateProperty.DesignExists, srv.CheckIfDesignExists()));
                states.Add(new State(StateProperty.DesignIsValid, srv.CheckIfDesignIsValid()));
                states.Add(new State(StateProperty.PlateTypeExists, srv.CheckIfPlateTypeExists()));
                states.Add(new State(StateProperty.TypeOfStudyExists, srv.CheckIfTypeOfStudyExists()));
                states.Add(new State(StateProperty.AIEnabled, srv.CheckIfAIEnabled()));
                
                states.Add(new State(StateProperty.PlateLayoutExists, srv.CheckIfPlateLayoutExists()));
                states.Add(new State(StateProperty.SomeMassDataExists, srv.CheckIfSomeMassDataExists()));
                states.Add(new State(StateProperty.ProtocolIsValid, srv.CheckIfProtocolIsValid()));
                states.Add(new State(StateProperty.AtLeastTwoUserSelectedFactorsExist, srv.CheckIfAtLeastTwoUserSelectedFactorsExist()));
                states.Add(new State(StateProperty.SomeMassDataCollectionIsEnabled, srv.CheckIfSomeMassDataCollectionIsEnabled()));
            }

            Instance.ChangeState(states.ToArray());
        }

        private void UpdateState(State state, bool performUpdateEvent)
        {
            foreach (State searchState in stateList)
            {
                if (searchState.Property == state.Property)
                {
                    stateList.Remove(searchState);
                    // The break is required, because continuing the foreach after Remove would
                    // make the enumerator throw.
                    break;
                }
            }

            stateList.Add(state);

            if (performUpdateEvent)
            {
                PerformUpdateEvent();
            }
        }

        private void PerformUpdateEvent()
        {
            // This check is needed because the event is null when nothing is subscribed.
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        private void PerformDirtyChanged()
        {
            if (DirtyChanged != null)
            {
                DirtyChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
