using System;
using System.Xml;
using System.Globalization;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
    /// <summary>
    /// Used to describe calibration data for a particular sample / data type, i.e. the factor between absorbance and concentration
    /// </summary>
    public class Calibration : IXSerializable
    {

        /// <summary>
        /// Used by serializer
        /// </summary>
        internal Calibration()
        {
        }

        /// <summary>
        /// Creates an object holding a calibration factor for a specific sample and data type
        /// </summary>
        /// <param name="sample">sample</param>
        /// <param name="dataType">data type</param>
        public Calibration(string sample, string dataType)
            : this()
        {
            // Null sample or data type becomes an empty string, so the XML attributes written
            // later are never null.
            this.sample = sample ?? "";
            this.dataType = dataType ?? "";
        }

        /// <summary>
        /// How the calibration factor should be used. Default is no calibration.
        /// </summary>
        public CalibrationType CalibrationType
        {
            get { return calibrationType; }
            set { calibrationType = value; }
        }
        /// <summary>
        /// The liquid volume at the calibration stage.
        /// Used when preparing custom wells to correct volume to calibration volume.
        /// </summary>
        public float LiquidVolume
        {
            get { return liquidVolume; }
            set { liquidVolume = value; }
        }

        /// <summary>
        /// The application data type that the calibration factor is set for. E.g. "pNPP.xasp"
        /// </summary>
        public string DataType
        {
            get { return dataType; }
        }

        /// <summary>
        /// The sample that the calibration factor is sought for, e.g. bovine IgG
        /// </summary>
        public string Sample
        {
            get { return sample; }
        }

        /// <summary>
        /// Gets and sets the calibration factor to use, given that <b>all</b> calibration values
        /// in this curve is represented using this factor
        /// </summary>
        public double CalibrationFactor
        {
            get { return calibrationFactor; }
            set { calibrationFactor = value; }
        }

        /// <summary>
        /// Gets and can set the concentration series to use for this calibration factor.
        /// </summary>
        public float[][] ConcentrationSeries
        {
            get { return concentrationSeries; }
            set { concentrationSeries = value; }
        }

        /// <summary>
        /// Gets and can set the absorbance signal to use for this calibration factor.
        /// </summary>
        public float[][] AbsorbanceSignal
        {
            get { return absorbanceSignal; }
            set { absorbanceSignal = value; }
        }


        /// <summary>
        /// Creates a shallow copy of the calibration object instance
        /// </summary>
        /// <returns>a new object with the same values as current</returns>
        public Calibration Clone()
        {
            // The matrices are shared, not copied, so changing a cell in the clone changes the
            // original.
            return new Calibration(sample, dataType)
                       {
                           CalibrationFactor = calibrationFactor,
                           ConcentrationSeries = concentrationSeries,
                           CalibrationType = calibrationType,
                           AbsorbanceSignal = absorbanceSignal,
                           LiquidVolume = liquidVolume
                       };
        }

        #region IXSerializable Members

        private float[][] concentrationSeries;
        private CalibrationType calibrationType;
        private string dataType;
        private string sample;
        private float[][] absorbanceSignal;
        /// <summary>
        /// NaN marks a factor that has not been set; it is written as "NaN" in invariant culture.
        /// </summary>
        private double calibrationFactor = Double.NaN;
        /// <summary>
        /// 200 is the liquid volume in effect until a calibration is loaded or set.
        /// </summary>
        private float liquidVolume = 200f;

        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateRootElement("calibration");
            writer.CreateAttribute("datatype").Value = dataType;
            writer.CreateAttribute("sample").Value = sample;
            writer.CreateAttribute("factor").Value = calibrationFactor.ToString(CultureInfo.InvariantCulture);
            writer.CreateAttribute("type").Value = calibrationType.ToString();
            writer.CurrentNode = writer.CreateElement("concentration");
            // A null series writes an empty element without attributes; Deserialize then leaves
            // the field unchanged.
            if (concentrationSeries != null)
            {
                writer.CreateAttribute("rows").Value = concentrationSeries.Length.ToString(CultureInfo.InvariantCulture);
                // Columns are taken from row 0 only; WriteMatrix writes every row at its own
                // length, so ragged rows load into a rectangle sized by the first row.
                writer.CreateAttribute("columns").Value = (concentrationSeries.Length == 0 ? "0" : concentrationSeries[0].Length.ToString(CultureInfo.InvariantCulture));
                // The volume is stored only with a concentration series, so a calibration without
                // one loads with the default volume.
                writer.CreateAttribute("volume").Value = liquidVolume.ToString(CultureInfo.InvariantCulture);
                WriteMatrix(writer, concentrationSeries);
            }
            writer.SetPreviousNode();
            writer.CurrentNode = writer.CreateElement("absorbance");
            if (absorbanceSignal != null)
            {
                writer.CreateAttribute("rows").Value = absorbanceSignal.Length.ToString(CultureInfo.InvariantCulture);
                writer.CreateAttribute("columns").Value = (absorbanceSignal.Length == 0 ? "0" : absorbanceSignal[0].Length.ToString(CultureInfo.InvariantCulture));
                WriteMatrix(writer, absorbanceSignal);
            }
            writer.SetPreviousNode();
            writer.SetPreviousNode();
        }

        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("calibration"))
            {
                throw new XmlException("Wrong type of node");
            }
            dataType = reader.ReadAttributeString("datatype");
            sample = reader.ReadAttributeString("sample");
            calibrationFactor = reader.ReadAttributeDouble("factor");
            calibrationType = (CalibrationType)Enum.Parse(typeof(CalibrationType), reader.ReadAttributeString("type"));
            reader.SetCurrentNode("concentration");
            // An empty matrix, 0 rows or 0 columns, writes no points, so on load it counts as
            // absent and the field keeps its earlier value, often null.
            if (reader.CurrentNode.HasChildNodes)
            {
                int rows = reader.ReadAttributeInt32("rows");
                int columns = reader.ReadAttributeInt32("columns");
                liquidVolume = reader.ReadAttributeSingle("volume");
                concentrationSeries = DataMatrix.CreateEmptyMatrix(rows, columns);
                ReadMatrix(reader, concentrationSeries);
            }
            reader.SetPreviousNode();
            reader.SetCurrentNode("absorbance");
            if (reader.CurrentNode.HasChildNodes)
            {
                int rows = reader.ReadAttributeInt32("rows");
                int columns = reader.ReadAttributeInt32("columns");
                absorbanceSignal = DataMatrix.CreateEmptyMatrix(rows, columns);
                ReadMatrix(reader, absorbanceSignal);
            }
            reader.SetPreviousNode();
        }

        private static void ReadMatrix(XSerializeReader reader, float[][] data)
        {
            XmlNodeList nodeList = reader.CurrentNode.SelectNodes("point");
            if (nodeList == null)
            {
                return;
            }
            foreach (XmlNode node in nodeList)
            {
                reader.SetCurrentNode(node);
                int row = reader.ReadAttributeInt32("row");
                int column = reader.ReadAttributeInt32("column");
                // Row and column index straight into the matrix built from the attributes; a point
                // outside it throws IndexOutOfRangeException.
                data[row][column] = reader.ReadElementSingle();
                reader.SetPreviousNode();
            }
        }

        private static void WriteMatrix(XSerializeWriter writer, float[][] data)
        {
            for (int r = 0; r < data.Length; r++)
            {
                for (int c = 0; c < data[r].Length; c++)
                {
                    writer.CurrentNode = writer.CreateElement("point");
                    writer.CreateAttribute("row").Value = r.ToString(CultureInfo.InvariantCulture);
                    writer.CreateAttribute("column").Value = c.ToString(CultureInfo.InvariantCulture);
                    // Invariant culture keeps the decimal point fixed whatever the machine locale.
                    writer.CurrentNode.InnerText = data[r][c].ToString(CultureInfo.InvariantCulture);
                    writer.SetPreviousNode();
                }
            }
        }

        #endregion
    }
}
