using System;
using System.Xml;
using Mimera.Htpd.MLC;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// Creates, saves and loads workspaces.
	/// </summary>
	public static class WorkspaceService
	{
		public static Workspace CreateNew()
		{
			return new Workspace();
		}

		/// <summary>
		/// Saves the workspace to its FilePath, which the caller sets beforehand.
		/// </summary>
		public static void SaveWorkspaceToFile(Workspace workspace)
		{
			using (XSerializeWriter writer = new XSerializeWriter())
			{
				workspace.Serialize(writer);
				writer.Save(workspace.FilePath);
			}
		}

		/// <summary>
		/// Loads a workspace; a missing file raises FileNotFoundException, a file that is not a
		/// workspace raises WorkspaceLoadingException.
		/// </summary>
		public static Workspace LoadWorkspaceFromFile(string path)
		{
			Workspace workspace = new Workspace();
			try
			{
				using (XSerializeReader reader = new XSerializeReader(path))
				{
					workspace.Deserialize(reader);
				}
			}
			catch (XmlException e)
			{
				throw new WorkspaceLoadingException("Not a valid workspace file: " + path, e);
			}
			catch (FormatException e)
			{
				throw new WorkspaceLoadingException("Not a valid workspace file: " + path, e);
			}
			catch (ArgumentException e)
			{
				throw new WorkspaceLoadingException("Not a valid workspace file: " + path, e);
			}
			workspace.FilePath = path;
			ExpProtocolService.UpdateStepNames(workspace);
			return workspace;
		}
	}

	/// <summary>
	/// Thrown when a file cannot be read as a workspace.
	/// </summary>
	[Serializable]
	public class WorkspaceLoadingException : Exception
	{
		public WorkspaceLoadingException(string message) : base(message) { }
		public WorkspaceLoadingException(string message, Exception inner) : base(message, inner) { }
	}
}
