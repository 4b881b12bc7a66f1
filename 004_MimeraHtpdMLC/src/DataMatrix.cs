namespace Mimera.Htpd.MLC
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

    using Mimera.Htpd.XSerializer;

    /// <summary>
    /// A rows by columns matrix of plate data; a null matrix holds no data at all (its points read NaN).
    /// </summary>
    public class DataMatrix
    {
        private float[][] data;

        public DataMatrix()
        {
        }

        public DataMatrix(int rows, int columns, float value)
        {
            data = new float[rows][];
            for (int r = 0; r < rows; r++)
            {
                data[r] = new float[columns];
                for (int c = 0; c < columns; c++)
                    data[r][c] = value;
            }
        }

        public int Rows
        {
            get { return data == null ? 0 : data.Length; }
        }

        public int Columns
        {
            get { return Rows == 0 ? 0 : data[0].Length; }
        }

        public bool IsNullMatrix
        {
            get { return data == null; }
        }

        public float GetDataPoint(int row, int column)
        {
            return data == null ? float.NaN : data[row][column];
        }

        public void SetDataPoint(int row, int column, float value)
        {
            data[row][column] = value;
        }

        /// <summary>
        /// Gets a copy of the data points, or null for a null matrix.
        /// </summary>
        public float[][] GetDataPoints()
        {
            return Copy(data);
        }

        /// <summary>
        /// Stores a copy of the given data points; null makes this a null matrix.
        /// </summary>
        public void SetDataPoints(float[][] points)
        {
            data = Copy(points);
        }

        /// <summary>
        /// Creates a matrix with every point NaN.
        /// </summary>
        public static float[][] CreateEmptyMatrix(int rows, int columns)
        {
            return new DataMatrix(rows, columns, float.NaN).data;
        }

        private static float[][] Copy(float[][] points)
        {
            if (points == null)
                return null;
            float[][] copy = new float[points.Length][];
            for (int r = 0; r < points.Length; r++)
                copy[r] = (float[])points[r].Clone();
            return copy;
        }

        /// <summary>
        /// Writes one "matrix" element, with one "row" child of space separated values per row.
        /// </summary>
        public void Serialize(XSerializeWriter writer)
        {
            writer.CurrentNode = writer.CreateElement("matrix");
            if (data != null)
            {
                writer.CreateAttribute("rows").Value = Rows.ToString(CultureInfo.InvariantCulture);
                writer.CreateAttribute("columns").Value = Columns.ToString(CultureInfo.InvariantCulture);
                foreach (float[] row in data)
                {
                    string[] values = new string[row.Length];
                    for (int c = 0; c < row.Length; c++)
                        values[c] = row[c].ToString("R", CultureInfo.InvariantCulture);
                    writer.CreateElement("row").InnerText = string.Join(" ", values);
                }
            }
            writer.SetPreviousNode();
        }

        /// <summary>
        /// Reads the "matrix" element that is the current node; the reader is not moved.
        /// </summary>
        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("matrix"))
                throw new XmlException("Wrong type of node");
            data = null;
            if (reader.CurrentNode.Attributes["rows"] == null)
                return;
            data = CreateEmptyMatrix(reader.ReadAttributeInt32("rows"), reader.ReadAttributeInt32("columns"));
            XmlNodeList rows = reader.CurrentNode.SelectNodes("row");
            for (int r = 0; r < rows.Count; r++)
            {
                string[] values = rows[r].InnerText.Split(' ');
                for (int c = 0; c < values.Length; c++)
                    data[r][c] = float.Parse(values[c], CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Blank data matrix.
    /// </summary>
    public class BlankDataMatrix : DataMatrix, IXSerializable
    {
        private string dataRegion;
        /// <summary>
        /// NaN means no fixed blank level has been set; it is written and read back as the "median"
        /// attribute.
        /// </summary>
        private float blankLevel = float.NaN;

        /// <summary>
        /// Gets or sets a fixed blank level which should not be changed.
        /// </summary>
        public float FixedBlankLevel
        {
            get { return this.blankLevel; }
            set { this.blankLevel = value; }
        }

        /// <summary>
        /// Gets or sets the data region of all the stored absorbance data points.
        /// </summary>
        public string DataRegion
        {
            get { return this.dataRegion; }
            set { this.dataRegion = value; }
        } 

        /// <summary>
        /// Serializes to XML data.
        /// </summary>
        /// <param name="writer">An XML writer.</param>
        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateRootElement("datamatrix");
            writer.CreateAttribute("region").Value = dataRegion;			    
            // NaN is written as the invariant text "NaN" and so survives the round trip.
            writer.CreateAttribute("median").Value = blankLevel.ToString(CultureInfo.InvariantCulture);
            base.Serialize(writer);

            writer.SetPreviousNode();
        }

        /// <summary>
        /// Deserializes from XML data.
        /// </summary>
        /// <param name="reader">An XML reader.</param>
        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("datamatrix"))
                throw new XmlException("Wrong dataType of node");

            this.dataRegion = reader.ReadAttributeString("region");
            blankLevel = reader.ReadAttributeSingle("median");
            // The base matrix data is read from the first child element, so that element must come
            // first inside "datamatrix".
            reader.SetCurrentNode(reader.CurrentNode.FirstChild);
            base.Deserialize(reader);
            reader.SetPreviousNode();
        }

    }

    ///<summary>
    /// Collection data matrix class.
    ///</summary>
    public class CollectionDataMatrix : DataMatrix, IXSerializable
    {
        List<string> excludedPoints = new List<string>();

        /// <summary>
        /// Gets the collection of original data points with outliers removed according to automatic outlier testing.
        /// </summary>
        /// <returns>
        /// The collection of original data points.
        /// </returns>
        public float[][] GetDataPointsWithOutliersRemoved()
        {
            // Exclusions are written into the array this method returns, as NaN, wherever a stored
            // address names a point.
            float[][] result = GetDataPoints();

            foreach (string s in excludedPoints)
            {
                // This is a user-defined excluded point. Remove it.
                string[] point = s.Split(':');
                // Addresses have the form "row:column", both zero-based, for example "1:4" for
                // well B5.
                int rowindex = Convert.ToInt32(point[0], CultureInfo.InvariantCulture);
                int columnindex = Convert.ToInt32(point[1], CultureInfo.InvariantCulture);
                // An address outside the matrix makes this throw an index exception.
                result[rowindex][columnindex] = float.NaN;
            }

            return result;
        }
        /// <summary>
        /// Gets a value indicating whether a given data point is excluded.
        /// </summary>
        /// <param name="row">The location in rows, e.g. "A".</param>
        /// <param name="column">The location in columns, counting from 1, e.g. 1.</param>
        /// <returns>True if the data point is excluded, false otherwise.</returns>
        public bool IsExcluded( string row, int column )
        {
            // Only the first letter is used, and it must be uppercase: "A" (code 65) gives 0 and
            // "C" gives 2, while a lowercase "a" gives 32.
            int irow = Convert.ToInt32(row.ToCharArray()[0]) - 65;
            return IsExcluded( irow, column-1 );
        }

        /// <summary>
        /// Gets a value indicating whether a given data point is excluded.
        /// </summary>
        /// <param name="row">The location in rows, counting from 0.</param>
        /// <param name="column">The location in columns, counting from 0.</param>
        /// <returns>True if the data point is excluded, false otherwise.</returns>
        public bool IsExcluded(int row, int column)
        {
            string address = String.Format(CultureInfo.InvariantCulture, "{0}:{1}", row, column);
            return excludedPoints.Contains(address);
        }

        /// <summary>
        /// Sets the exclusion state of a given data point.
        /// </summary>
        /// <param name="row">The location in rows, e.g. "A".</param>
        /// <param name="column">The location in columns, counting from 1, e.g. 1.</param>
        /// <param name="exclude">Specify true to exclude the point from analysis; false otherwise.</param>
        public void SetExclusionState( string row, int column, bool exclude )
        {
            int irow = Convert.ToInt32(row.ToCharArray()[0]) - 65;
            SetExclusionState(irow, column-1, exclude);
        }

        /// <summary>
        /// Clears the exclusion state of all data points.
        /// </summary>
        public void ClearExclusionStateForAllDataPoints()
        {
            excludedPoints.Clear();
        }

        /// <summary>
        /// Sets the exclusion state of a given data point.
        /// </summary>
        /// <param name="row">The location in rows, counting from 0.</param>
        /// <param name="column">The location in columns, counting from 0.</param>
        /// <param name="exclude">Specify true to exclude the point from analysis; false otherwise.</param>
        public void SetExclusionState(int row, int column, bool exclude)
        {
            // The address text has to match the format in IsExcluded and
            // GetDataPointsWithOutliersRemoved exactly, or lookups fail.
            string address = String.Format(CultureInfo.InvariantCulture, "{0}:{1}", row, column);
            if (exclude)
            {
                // The check keeps each address in the list only once; removing an address that is
                // not listed does nothing.
                if (!excludedPoints.Contains(address))
                    excludedPoints.Add(address);
            }
            else
                excludedPoints.Remove(address);
        }

        /// <summary>
        /// Serializes to XML data.
        /// </summary>
        /// <param name="writer">An XML writer.</param>
        public void Serialize(XSerializeWriter writer)
        {    
            writer.CreateRootElement("datamatrix");
            base.Serialize(writer);
            // Every excluded address becomes one "point" child whose text is that address.
            writer.CurrentNode = writer.CreateElement("excluded");
            foreach (string s in excludedPoints)
            {
                writer.CurrentNode = writer.CreateElement("point");
                writer.CurrentNode.InnerText = s;
                writer.SetPreviousNode();
            }
            // The first call leaves "excluded" and the second leaves "datamatrix".
            writer.SetPreviousNode();
            writer.SetPreviousNode();
        }

        /// <summary>
        /// Deserializes from XML data.
        /// </summary>
        /// <param name="reader">An XML reader.</param>
        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("datamatrix"))
                throw new XmlException("Wrong dataType of node");
            reader.SetCurrentNode(reader.CurrentNode.FirstChild);
            base.Deserialize(reader);
            reader.SetPreviousNode();

            reader.SetCurrentNode("excluded");
            // Older files can have an empty "excluded" element, so its child nodes are read only
            // when there are some.
            if (reader.CurrentNode.HasChildNodes) // Backward compatibility Need
            {	    
                List<string> list = new List<string>();
                foreach (XmlNode node in reader.CurrentNode.ChildNodes)
                {
                    list.Add(node.InnerText);
                }
                // Points are added to any already in the list, so reading into a used instance can
                // keep old exclusions.
                this.excludedPoints.AddRange(list.ToArray());
            }
            reader.SetPreviousNode();
        }
    }

    /// <summary>
    /// Specifies the type and unit of the values of a data series.
    /// </summary>
    public class CollectionDataType : IXSerializable
    {
        private DataType type;
        private string value;

        internal CollectionDataType()
        {
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public CollectionDataType( DataType type, string value )
        {
            this.type = type;
            this.value = value;
        }

        /// <summary>
        /// Gets the data type.
        /// </summary>
        public DataType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Gets the value of this property in the current selection unit.
        /// </summary>
        public string Value
        {
            get { return value; }
        }

        /// <summary>
        /// Gets the name of the of this property in the current selection unit.
        /// </summary>
        public string Name
        {
            get
            {
                switch (type)
                {
                    case DataType.Empty:
                        return string.Empty;
                    case DataType.Absorbance:
                        return "Absorbance at " + value + " nm";
                    case DataType.Concentration:
                        return value + " (µg/µL)";
                    case DataType.Mass:
                        return value + " (µg)";
                    case DataType.Generic:
                        return value;
                }
                // Reached only for a DataType value that none of the cases above handles.
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Serializes to XML data.
        /// </summary>
        /// <param name="writer">An XML writer.</param>
        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateRootElement("collectionsetting");
            writer.CreateAttribute("type").Value = type.ToString();
            writer.CreateAttribute("value").Value = value;
            writer.SetPreviousNode();
        }

        /// <summary>
        /// Deserializes from XML data.
        /// </summary>
        /// <param name="reader">An XML reader.</param>
        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("collectionsetting"))
                throw new XmlException("Wrong type of node");
            // The parse ignores case, so "absorbance" also reads back; an unknown name throws.
            this.type = (DataType) Enum.Parse(typeof (DataType), reader.ReadAttributeString("type"), true);
            this.value = reader.ReadAttributeString("value");
        }
    }

    /// <summary>
    /// MLC data item.
    /// </summary>
    public class ExpDataItem : IXSerializable
    {
        private BlankDataMatrix blankMatrix;
        private CollectionDataMatrix collectionMatrix;

        private string dataType;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        internal ExpDataItem()
        {
            // Both matrices always start out non-null, so Serialize can write them without a null
            // check.
            this.collectionMatrix = new CollectionDataMatrix();
            this.blankMatrix = new BlankDataMatrix();
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="dataType">The data type of the data.</param>
        public ExpDataItem( string dataType )
            : this()
        {
            this.dataType = dataType;
        }

        /// <summary>
        /// Clears all data.
        /// </summary>
        public void Clear()
        {
            // Clear swaps in new matrices, so references handed out earlier still point to the old
            // data.
            this.collectionMatrix = new CollectionDataMatrix();
            this.blankMatrix = new BlankDataMatrix();
        }

        /// <summary>
        /// Gets or sets the type of data.
        /// </summary>
        public string DataType
        {
            get { return this.dataType; }
            set { dataType = value; }
        }

        /// <summary>
        /// Gets or sets a collection data matrix.
        /// </summary>
        public CollectionDataMatrix CollectionMatrix
        {
            get { return this.collectionMatrix; }
            set { this.collectionMatrix = value; }
        }

        /// <summary>
        /// Gets or sets a blank data matrix.
        /// </summary>
        public BlankDataMatrix BlankMatrix
        {
            get { return this.blankMatrix; }
            set { this.blankMatrix = value; }
        }

        /// <summary>
        /// Serializes to XML data.
        /// </summary>
        /// <param name="writer">An XML writer.</param>
        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateRootElement("data");
            writer.CreateAttribute("datatype").Value = this.dataType;
            writer.CurrentNode = writer.CreateElement("collectionmatrix");
    
            this.collectionMatrix.Serialize(writer);

            writer.SetPreviousNode();
            writer.CurrentNode = writer.CreateElement("blankmatrix");
            this.blankMatrix.Serialize(writer);

            writer.SetPreviousNode();


            writer.SetPreviousNode();
        }

        /// <summary>
        /// Deserializes from XML data.
        /// </summary>
        /// <param name="reader">An XML reader.</param>
        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("data"))
                throw new XmlException("Wrong type of node");

            this.dataType = reader.ReadAttributeString("datatype");

            reader.SetCurrentNode("collectionmatrix");
            reader.SetCurrentNode(reader.CurrentNode.FirstChild);
            this.collectionMatrix.Deserialize(reader);
            // Goes back two levels, past the matrix node and its "collectionmatrix" wrapper, so
            // the next lookup starts from "data".
            reader.SetPreviousNode(2);

            reader.SetCurrentNode("blankmatrix");
            reader.SetCurrentNode(reader.CurrentNode.FirstChild);
            this.blankMatrix.Deserialize(reader);
            reader.SetPreviousNode(2);
        }
    }
}
