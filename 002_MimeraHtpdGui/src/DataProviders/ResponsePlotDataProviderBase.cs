/*
 * Builds the lists of plottable responses and explanatory variables from the workspace's data
 * tables. LoadData rebuilds the mass table, and the AI table when a model fit exists.
 * UpdateResponses then collects responses from whichever known columns those tables contain.
 * UpdateVariables picks the factor columns present in the chosen response's table and sorts each
 * column's distinct values. Calls therefore run LoadData, then UpdateResponses, then
 * UpdateVariables, and Dispose releases both tables.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mimera.Htpd.Gui.DataProviders
{
	/// <summary>
	/// Provides responses, based on and contained in the IWorkspace and 
	/// IWorkspaceCollection interfaces.
	/// </summary>
	public class ResponsePlotDataProviderBase : BaseDataProvider
	{
		/// <summary>
		/// Shown instead of an empty value string when Variable.GetLabels builds labels.
		/// </summary>
		protected const string emptyLabel = "<empty>";

		/// <summary>
		/// These start as empty arrays so the column-name getters work before any update; Dispose
		/// sets them to null.
		/// </summary>
		protected Response[] responses = new Response[0];
		protected Variable[] variables = new Variable[0];

		private DataTable massTable;
		private string[] genericResponseColumns;

		/// <summary>
		/// Set only when the workspace has a flowthrough or elution AI model fit; otherwise it
		/// stays null.
		/// </summary>
		private DataTable aiDataTable;

		protected override void Dispose(bool disposing)
		{
			// Returns early so a second Dispose call does nothing.
			if (disposed) return;

			if (disposing)
			{
				if (massTable != null)
				{
					massTable.Dispose();
					massTable = null;
				}

				if (aiDataTable != null)
				{
					aiDataTable.Dispose();
					aiDataTable = null;
				}

				responses = null;
				variables = null;
			}

			base.Dispose(disposing);
		}

		protected void LoadData()
		{
			using (Mimera.Htpd.PDC.MassTableService massTableService = new Mimera.Htpd.PDC.MassTableService(Workspace))
			{
				if (massTable != null)
				{
					// Responses built before this call keep references to the old table until
					// UpdateResponses rebuilds them.
					massTable.Dispose();
				}

				massTable = massTableService.CreateMassTable(true);

				// Read inside the using block, before the service is disposed.
				genericResponseColumns = massTableService.GenericResponseColumns;
			}

            if (aiDataTable != null)
            {
                aiDataTable.Dispose();
                aiDataTable = null;
            }

            if (Workspace.FlowthroughAIModelFit != null || Workspace.ElutionAIModelFit != null)
            {
                aiDataTable = Mimera.Htpd.PDC.AIModelService.GetAIDataTable(Workspace);
            }
        }

		protected void UpdateResponses()
		{
			// Indexes into responses follow this order: AI columns first, then fixed mass-table
			// columns, then generic ones. Columns missing from a table are skipped.
			List<Response> responsesList = new List<Response>();

            if (aiDataTable != null)
            {
                foreach (string responseName in Mimera.Htpd.PDC.AIModelService.ResponseColumns)
                {
                    if (aiDataTable.Columns.Contains(responseName))
                    {
                        responsesList.Add(new Response(aiDataTable, responseName));
                    }
                }
            }

            if (massTable != null)
            {
				foreach (string responseName in Mimera.Htpd.PDC.MassTableService.ResponseColumns)
				{
				    if (massTable.Columns.Contains(responseName))
				    {
				        responsesList.Add(new Response(massTable, responseName));
				    }
				}

			    foreach (string responseName in genericResponseColumns)
			    {
				    if (massTable.Columns.Contains(responseName))
				    {
					    responsesList.Add(new Response(massTable, responseName));
				    }
			    }
			}

			responses = responsesList.ToArray();
		}

		protected void UpdateVariables(int responseIndex)
		{
			List<Variable> variableList = new List<Variable>();

			// A negative index leaves the variables empty. An index past the end of responses
			// throws.
			if (responseIndex >= 0)
			{
				Response response = responses[responseIndex];
				DataTable table = response.Table;

				foreach (Mimera.Htpd.MLC.Factor factor in Workspace.ExperimentalDesign.Factors)
				{
					foreach (Mimera.Htpd.MLC.PropertyFieldType fieldType in factor.Type.Fields)
					{
						// A factor field becomes a variable only if its column exists in the
						// chosen response's table.
						string columnName = Mimera.Htpd.PDC.MassTableService.GetColumnName(factor, fieldType);

						if (table.Columns.Contains(columnName))
						{
							// Any column type other than float, such as int or string, counts as
							// qualitative.
							bool isQualitative = response.Table.Columns[columnName].DataType != typeof(float);
							variableList.Add(new Variable(columnName, GetDistinctValues(response.Table, columnName), isQualitative));
						}
					}
				}
			}

			variables = variableList.ToArray();
		}

		protected string[] GetResponseColumnNames()
		{
			string[] columnNames = new string[responses.Length];

			for (int i = 0; i < responses.Length; i++)
			{
				columnNames[i] = responses[i].ColumnName;
			}

			return columnNames;
		}

		protected string[] GetVariableColumnNames()
		{
			string[] columnNames = new string[variables.Length];

			for (int i = 0; i < variables.Length; i++)
			{
				columnNames[i] = variables[i].ColumnName;
			}

			return columnNames;
		}

        protected string CreateVariablesMemento()
        {
            return string.Join("/", GetVariableColumnNames());
        }

		private static string[] GetDistinctValues(DataTable table, string columnName)
		{
			List<string> values = new List<string>();

			foreach (DataRow row in table.Rows)
			{
				if (!row.IsNull(columnName))
				{
					string value = row[columnName].ToString();

					// BinarySearch needs a sorted list, so the list is re-sorted after each
					// insert. Null cells are skipped, and duplicate values are added only once.
					if (values.BinarySearch(value) < 0)
					{
						values.Add(value);
						values.Sort();
					}
				}
			}

			// Float columns are re-sorted numerically. For example, string order gives "10", "2",
			// "9", and this sort turns it into "2", "9", "10".
			if (table.Columns[columnName].DataType == typeof(float))
			{
				values.Sort(new FloatStringComparer());
			}

			return values.ToArray();
		}

		public struct Label
		{
			public string Text;
			public float Position;

			public Label(string text, float position)
			{
				Text = text;
				Position = position;
			}
		}

		protected class Response
		{
			public DataTable Table;
			public string ColumnName;

			public Response(DataTable table, string columnName)
			{
				Table = table;
				ColumnName = columnName;
			}

			public override string ToString()
			{
				return ColumnName;
			}
		}

		protected class Variable
		{
			public string ColumnName;
			public string[] Values;
			public bool IsQualitative;

			public Variable(string columnName, string[] values, bool isQualitative)
			{
				ColumnName = columnName;
				Values = values;
				IsQualitative = isQualitative;
			}

			public override string ToString()
			{
				return ColumnName;
			}

			public ResponsePlotDataProviderBase.Label[] GetLabels()
			{
				List<Label> labels = new List<Label>();

				// Positions are 1-based, one per value in Values order. For example, values {"",
				// "x"} give "<empty>" at 1 and "x" at 2.
				int position = 1;

				foreach (string value in Values)
				{
					if (value.Length > 0)
					{
						labels.Add(new Label(value, position));
					}
					else
					{
						labels.Add(new Label(emptyLabel, position));
					}

					++position;
				}

				return labels.ToArray();
			}
		}

		private class FloatStringComparer : System.Collections.Generic.IComparer<string>
		{
			public int Compare(string x, string y)
			{
				// Values must parse as current-culture floats, so a string that doesn't parse
				// makes Sort throw.
				return (float.Parse(x, System.Globalization.CultureInfo.CurrentCulture).CompareTo(float.Parse(y, System.Globalization.CultureInfo.CurrentCulture)));
			}
		}
	}
}
