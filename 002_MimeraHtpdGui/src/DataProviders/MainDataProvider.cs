/*
 * Holds the one loaded workspace for the GUI and exposes it, its file path and a window title.
 * Loading, creating and saving go through the workspace and registry services, then set the shared
 * state machine's dirty flag and raise WorkspaceChanged. The constructor subscribes to the state
 * machine's DirtyChanged, so every dirty-flag notification raises ApplicationTitleChanged. Dispose
 * removes that subscription and drops the handlers and the workspace.
 */
using System;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using System.Windows.Forms;
using System.IO;

namespace Mimera.Htpd.Gui.DataProviders
{
	public class MainDataProvider : IDisposable
	{
		#region Delegates
		public event EventHandler WorkspaceChanged;
		public event EventHandler ApplicationTitleChanged;
		#endregion

		#region Fields
		protected bool disposed;
		private Workspace workspace;
		#endregion

		#region Constructors

		public MainDataProvider()
		{
			// The singleton holds this handler, and so this provider, until Dispose unsubscribes
			// it.
			StateMachine.Instance.DirtyChanged += OnDirtyChanged;
		}
		#endregion

		#region Properties
		private const string LICENSEFILE = "Software License Agreement.rtf";

		public static string LicenseAgreement
		{
			// The license file is expected in the folder of the running executable.
			get { return Application.StartupPath + System.IO.Path.DirectorySeparatorChar + LICENSEFILE; }
		}

		public static bool ShowLicenseAgreementAtStartup
		{
			get { return RegistryService.ShowLicenseAtStartup; }
			set { RegistryService.ShowLicenseAtStartup = value; }
		}

		public MainControlDataProvider MainControlDataProvider
		{
			get
			{
				// Each read builds a new wrapper around the current workspace, so callers should
				// not expect the same instance twice.
				return workspace != null ?
					new MainControlDataProvider(workspace) :
					null;
			}
		}

		public bool HasWorkspaceLoaded
		{
			get
			{
				return workspace != null;
			}
		}

		public string FileName
		{
			get
			{
				return workspace != null ?
					workspace.FilePath :
					"";
			}
			set
			{
				// With no workspace loaded the setter is ignored, matching the getter's
				// empty-string result.
				if (workspace == null)
					return;
				workspace.FilePath = value;
			}
		}

		public Workspace CurrentWorkspace
		{
			get
			{
				return workspace;
			}
		}

		public string ApplicationTitle
		{
			get
			{
				string title;
				// For a saved workspace at a path ending in plan.ws with unsaved changes, this
				// yields "Assist - plan.ws*". With no workspace it yields "Assist", plus "*" if
				// the flag is set.
				if (workspace != null)
				{
					if (!string.IsNullOrEmpty(workspace.FilePath))
					{
						var fileInfo = new FileInfo(workspace.FilePath);
						title = "Assist - " + fileInfo.Name;
					}
					else
					{
						title = "Assist - [New Workspace]";
					}
				}
				else
				{
					title = "Assist";
				}
				if (StateMachine.Instance.WorkspaceIsDirty)
				{
					title += "*";
				}
				return title;
			}
		}
		#endregion

		#region Methods
		public void Init(string[] args)
		{
			// An empty argument list leaves no workspace loaded. Only the first argument is used.
			if (args.Length == 0)
				return;
			string filename = args[0];
			LoadWorkspace(filename);
		}

		public bool SaveWorkspace()
		{
			// Requires a loaded workspace. Exceptions from the service propagate, so true is
			// returned only after a completed save.
			WorkspaceService.SaveWorkspaceToFile(workspace);
			StateMachine.Instance.WorkspaceIsDirty = false;
			RegistryService.SaveLastDocument(workspace.FilePath);
			return true;
		}

		public void LoadWorkspace(string fileName)
		{
			try
			{
				// On either caught exception the previous workspace is kept and no events are
				// raised. Other exceptions propagate to the caller.
				workspace = WorkspaceService.LoadWorkspaceFromFile(fileName);
			}
			catch (WorkspaceLoadingException ex)
			{
				MessageBox.Show("Cannot open the selected workspace file as it appears not to be a valid workspace file. Check the file and try again.",
								"Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Logger.LogException(ex);
				return;
			}
			catch (FileNotFoundException)
			{
				MessageBox.Show("The specified workspace file cannot be found.",
								"Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// A missing file is removed from the registry's document list.
				RegistryService.RemoveDocument(fileName);
				return;
			}
			RegistryService.SaveLastDocument(fileName);
			PerformWorkspaceChanged();
			StateMachine.Instance.WorkspaceIsDirty = false;
			StateMachine.UpdateAllStates(workspace);
		}

		public void NewWorkspace()
		{
			workspace = WorkspaceService.CreateNew();
			StateMachine.UpdateAllStates(workspace);
			PerformWorkspaceChanged();
			// The flag ends true, so a new workspace's title carries "*".
			StateMachine.Instance.WorkspaceIsDirty = false;
			// We want to force the reading of the cleanLine...
			// and this is a quick way to force this to happen
			// when a new workspace is created.
			StateMachine.Instance.WorkspaceIsDirty = true;
		}
		#endregion

		#region Dispose Pattern
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void PerformWorkspaceChanged()
		{
			if (WorkspaceChanged != null)
				WorkspaceChanged(this, EventArgs.Empty);
		}

		private void PerformApplicationTitleChanged()
		{
			if (ApplicationTitleChanged != null)
				ApplicationTitleChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Releases the resources held by this provider.
		/// If disposing equals true, managed resources are released as well.
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (!this.disposed)
			{
				// If disposing equals true, dispose all managed resources.
				if (disposing)
				{
					// Dispose managed resources.
					StateMachine.Instance.DirtyChanged -= OnDirtyChanged;

					// Clearing the events releases every subscriber this provider still
					// references.
					WorkspaceChanged = null;
					ApplicationTitleChanged = null;
					workspace = null;
				}
			}
			// A repeated Dispose call skips the cleanup above.
			disposed = true;
		}
		#endregion

		#region Event Handlers
		private void OnDirtyChanged(object sender, EventArgs e)
		{
			// Listeners are expected to read ApplicationTitle again, which appends or drops "*".
			PerformApplicationTitleChanged();
		}
		#endregion
	}
}
