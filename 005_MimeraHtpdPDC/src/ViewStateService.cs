using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// Keeps the settings of the views in the workspace's view state (held in memory only).
	/// </summary>
	public class ViewStateService
	{
		private readonly Workspace workspace;

		public ViewStateService(Workspace workspace)
		{
			this.workspace = workspace;
		}

		/// <summary>
		/// Gets a setting; an unset key gives an empty string.
		/// </summary>
		public string GetViewState(string key)
		{
			return workspace.ViewState.GetSetting(key);
		}

		public void SetViewState(string key, string value)
		{
			workspace.ViewState.AddSetting(key, value);
		}
	}
}
