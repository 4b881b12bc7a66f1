using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// This class holds a snapshot of an application.
	/// </summary>
	public class Workspace : IXSerializable
	{
        /// <summary>
        /// Initializes a new workspace instance.
        /// </summary>
        public Workspace()
        {
            experimentalData = new ExpData();
            calibrations = new CalibrationCollection();
			experimentalProtocol = new ExpProtocol();
			viewState = new ViewState ();
        }

		#region properties
		/// <summary>
		/// Provides access to the experimental design instance.
		/// </summary>
		public ExpDesign ExperimentalDesign
		{
            get => expDesign;
            set => expDesign = value;
        }

		/// <summary>
		/// Gets or sets the path to the ."ppw" file corresponding to this workspace.
		/// </summary>
		public string FilePath
		{
			get => filePath;
            set => filePath = value;
        }

		/// <summary>
		/// Provides acces to the collected data.
		/// </summary>
		public ExpData ExperimentalData => experimentalData;

        /// <summary>
		/// Provides access to the experimental protocol.
		/// </summary>
		public ExpProtocol ExperimentalProtocol
		{
            get => experimentalProtocol;
            set => experimentalProtocol = value;
        }

		/// <summary>
		/// Provides acces to the calibration lists.
		/// </summary>
		public CalibrationCollection Calibrations => calibrations;

		/// <summary>
		/// Provides access to the plate used in this study.
		/// </summary>
		public PlateType PlateType
		{
            get => plateType;
            set => plateType = value;
        }

		/// <summary>
		/// Gets or sets the active study instance.
		/// </summary>
		public StudyType Study
		{
            get => study;
            set => study = value;
        }

		/// <summary>
		/// Provides access to the flowthrough ai model fit.
		/// </summary>
		public AIModelFit[] FlowthroughAIModelFit
		{
            get => ftAIDataItems?.ToArray();
            set => ftAIDataItems = new List<AIModelFit>(value);
        }

		/// <summary>
		/// Provides access to the elution ai model fit.
		/// </summary>
		public AIModelFit[] ElutionAIModelFit
		{
            get => elAIDataItems?.ToArray();
            set => elAIDataItems = new List<AIModelFit>(value);
        }

		/// <summary>
		/// Provides access to the <see cref="ViewState"/> instance.
		/// </summary>
		public ViewState ViewState => viewState;

        #endregion properties
		
		#region public methods
        public void ClearAIData()
        {
            ftAIDataItems = null;
            elAIDataItems = null;
        }
        #endregion

		#region IXSerializable methods
		/// <summary>
		/// Object is serialized
		/// </summary>
		/// <param name="writer">SerializeWriter</param>
		/// <remarks>Has to implement IXSerializable</remarks>
		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("workspace");
			// Format version of the workspace file, distinct from the application build written
			// next.
			writer.CreateAttribute("version").Value = "1.2";
			writer.CreateAttribute("build").Value = Application.ProductVersion;
			if (plateType != null)
			{
				plateType.Serialize(writer);
			}

			// Serialize ExpData
			experimentalData.Serialize(writer);

			// Serialize Calibration data
			calibrations.Serialize(writer);

			// Serialize Experimental design data
			if (expDesign != null)
			{
				expDesign.Serialize(writer);
			}

			if(study!=null)
			{
				// Serialize Study type.
			    study.Serialize(writer);				
			}

			// Serialize Experimental protocol data
			experimentalProtocol.Serialize(writer);

			// The "aidata" element is always written, even with no fits, so loading finds it and
			// yields null lists.
			writer.CurrentNode = writer.CreateElement("aidata");
			if (ftAIDataItems != null)
			{
				writer.CurrentNode = writer.CreateElement("flowthrough");
				foreach (AIModelFit item in ftAIDataItems)
				{
					item.Serialize(writer);
				}

				writer.SetPreviousNode();
			}

			if (elAIDataItems != null)
			{
				writer.CurrentNode = writer.CreateElement("elution");
				foreach (AIModelFit item in elAIDataItems)
				{
					item.Serialize(writer);
				}

				writer.SetPreviousNode();
			}

			// Closes the "workspace" root element.
			writer.SetPreviousNode();
		}

		/// <summary>
		/// Object is deserialized.
		/// </summary>
		/// <param name="reader">SerializeReader</param>
		/// <remarks>Has to implement IXSerializable.</remarks>
		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("workspace"))
			{
				throw new XmlException("Wrong type of node");
			}

			// The plate must be deserialized before ExpData because the PlateType is used prior to ExpData
			plateType = null;
			XmlNodeList plateNodes = reader.CurrentNode.SelectNodes("./plate");
			// Each section is read only when exactly one element of that name exists; otherwise it
			// stays cleared or null.
			if (plateNodes != null && plateNodes.Count == 1)
			{
				reader.SetCurrentNode(plateNodes[0]);
				plateType = new PlateType();
				plateType.Deserialize(reader);
				reader.SetPreviousNode();
			}

			// ExpData
			experimentalData.Clear();
			XmlNodeList collectionStepList = reader.CurrentNode.SelectNodes("./collectionsteps");
			if (collectionStepList != null && collectionStepList.Count == 1)
			{
				reader.SetCurrentNode(collectionStepList[0]);
				experimentalData.Deserialize(reader);
				reader.SetPreviousNode();
			}

			// Calibrations
			calibrations.Clear();
			XmlNodeList calibrationsNodes = reader.CurrentNode.SelectNodes("./calibrations");
			if (calibrationsNodes != null && calibrationsNodes.Count == 1)
			{
				reader.SetCurrentNode(calibrationsNodes[0]);
				calibrations.Deserialize(reader);
				reader.SetPreviousNode();
			}

			// Experimental design
			expDesign = null;
			XmlNodeList nodeList = reader.CurrentNode.SelectNodes("./experimentaldesign");
			if (nodeList != null && nodeList.Count == 1)
			{
				reader.SetCurrentNode(nodeList[0]);
				expDesign = new ExpDesign();
				expDesign.Deserialize(reader);
				reader.SetPreviousNode();
			}

			study = null;
			nodeList = reader.CurrentNode.SelectNodes("./study");
			if (  nodeList != null && nodeList.Count == 1 )
			{
				reader.SetCurrentNode(nodeList[0]);
				study = new StudyType();
				study.Deserialize(reader);
				reader.SetPreviousNode();
			}
			// Experimental protocol
			experimentalProtocol = new ExpProtocol();
			XmlNodeList experimentalProtocolNodes = reader.CurrentNode.SelectNodes("./protocol");
			if (experimentalProtocolNodes != null && experimentalProtocolNodes.Count == 1)
			{
				reader.SetCurrentNode(experimentalProtocolNodes[0]);
				experimentalProtocol.Deserialize(reader);
				reader.SetPreviousNode();
			}

			// AI data
			ftAIDataItems = DeserializeAIModelFit(reader.CurrentNode.SelectNodes("./aidata/flowthrough"), reader);
			elAIDataItems = DeserializeAIModelFit(reader.CurrentNode.SelectNodes("./aidata/elution"), reader);
		}
        #endregion IXSerializable methods

        #region private

        private static List<AIModelFit> DeserializeAIModelFit(XmlNodeList nodes, XSerializeReader reader)
		{
			// Null, not an empty list, when the section is absent, so callers can tell "no fits"
			// from "zero fits".
			if (nodes == null || nodes.Count != 1)
			{
				return null;
			}

			List<AIModelFit> aiItems = new List<AIModelFit>();
		    XmlNodeList nodeList = nodes[0].SelectNodes("./aiitem");
		    if (nodeList == null)
		    {
		        return aiItems;
		    }

		    foreach (XmlNode node in nodeList)
			{
				reader.SetCurrentNode(node);
				try
				{
				    aiItems.Add(AIModelFit.CreateAndDeserialize(reader));
				}
				catch (XmlException)
				{
				    // One unreadable item discards the whole list; the finally block still
				    // restores the reader position.
				    return null;
				}
				finally
				{
				    reader.SetPreviousNode();
				}
			}

			return aiItems;
		}

		private PlateType plateType;
		private readonly ExpData experimentalData;
	    private readonly CalibrationCollection calibrations;
		private ExpDesign expDesign;
		private ExpProtocol experimentalProtocol;
		private string filePath;
		private StudyType study;
		private List<AIModelFit> ftAIDataItems;
		private List<AIModelFit> elAIDataItems;
		private ViewState viewState;
		#endregion private
	}
}
