using System;

namespace Mimera.Htpd.Gui.Controls
{
	public enum WorkspaceAction
	{
		New,
		Open
	}

	/// <summary>
	/// A request to create or open a workspace; FilePath is the file to open.
	/// </summary>
	public class WorkspaceActionEventArgs : EventArgs
	{
		private readonly WorkspaceAction action;
		private readonly string filePath;

		public WorkspaceActionEventArgs(WorkspaceAction action, string filePath)
		{
			this.action = action;
			this.filePath = filePath;
		}

		public WorkspaceAction Action
		{
			get { return this.action; }
		}

		public string FilePath
		{
			get { return this.filePath; }
		}
	}
}
