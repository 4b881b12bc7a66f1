/*
 * Describes a collection step by its name, its list of data types and which one is selected,
 * stored as an index into that list. SelectedDataType converts between a name and that index by a
 * linear search, and GetDataType looks up a whole item by name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Controls
{
    public class ExpDataFromStepItem
    {
        private string name;
        private readonly List<DataTypeItem> dataTypes;

        public ExpDataFromStepItem() 
        {
            dataTypes = new List<DataTypeItem>();
        }

        public ExpDataFromStepItem(string name) : this()
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<DataTypeItem> DataTypes
        {
            get { return dataTypes; }
        }

        /// <summary>
        /// Starts at 0, so the first data type counts as selected until the setter runs, and the
        /// getter then needs at least one data type in the list. -1 means none is selected.
        /// </summary>
        private int selectedDataTypeIndex;
        public string SelectedDataType
        {
            get
            {
                if (selectedDataTypeIndex >= 0)
                {
                    return dataTypes[selectedDataTypeIndex].DataType;
                }
                return null;
            }
            // The index is reset to -1 first, so a null or unknown name leaves nothing selected
            // and the getter returns null. With duplicate names the first match wins. The index is
            // not adjusted if the list changes later.
            set
            {
                selectedDataTypeIndex = -1;
                for (int i = 0; i < dataTypes.Count; i++)
                {
                    if (dataTypes[i].DataType.Equals(value))
                    {
                        selectedDataTypeIndex = i;
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the first item whose name matches. Unlike the SelectedDataType setter, an
        /// unknown name throws ArgumentException here instead of falling back to none.
        /// </summary>
        public DataTypeItem GetDataType(string name)
        {
            foreach (DataTypeItem item in DataTypes)
            {
                if (item.DataType.Equals(name))
                {
                    return item;
                }
            }
            throw new ArgumentException("Data type not found", "name");
        }
    }
}
