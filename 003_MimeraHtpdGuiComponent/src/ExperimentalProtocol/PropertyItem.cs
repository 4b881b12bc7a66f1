/*
 * Describes one editable property: its kind of input, caption, description, required and read-only
 * flags, and parallel per-field arrays of units, field names, values and validity flags. Instances
 * come only from the static Create methods because the constructor is private. Each factory fills
 * the arrays with one entry, except CreateNumberAndText, which takes exactly two. Values and
 * validity are changed in place by index through SetValue and SetValid, and AllFieldsValid
 * combines the flags. A NumberOrTable item also carries a data table and a flag that chooses
 * between the table and the single value.
 */
using System;
using System.Data;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    public class PropertyItem
    {
        //property control type
        private PropertyControlType controlType;
        //field label in left column
        private string title;
        //description text in lower area when selected
        private string description;
        //required field marker
        private bool isRequired;
        //read only marker
        private bool isReadOnly;
        // array with unit for each field
        private string[] unit;
        //array with displayName for each field 
        private string[] fieldName;
        //array with list control items
        private string[] dropDownListChoices;
        //array with values for each field
        private string[] value;
        //array with validation state for each field
        private bool[] isValid;
        //used in VolumeConc fields. True when isn't used the volume only mode and table is used to define the property's data
        private bool useTable;
        // volume / time table
        private DataTable table;

        /// <summary>
        /// Private, so every instance gets its arrays from one of the factories below.
        /// </summary>
        private PropertyItem()
        {
        }

        public PropertyControlType ControlType
        {
            get
            {
                return this.controlType;
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        public bool IsRequired
        {
            get
            {
                return this.isRequired;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
        }

        /// <summary>
        /// Number of fields, taken from the values array: 2 for CreateNumberAndText and 1 for every
        /// other factory.
        /// </summary>
        public int FieldCount
        {
            get
            {
                return this.value.Length;
            }
        }

        /// <summary>
        /// Field names exist only for NumberAndText items; on other items the array is null, which
        /// is why GetDisplayTitle reads it only when FieldCount is above 1.
        /// </summary>
        public string GetFieldName(int index)
        {
            return this.fieldName[index];
        }

        /// <summary>
        /// First field's unit, which is the only unit for single-field items.
        /// </summary>
        public string Unit
        {
            get
            {
                return this.unit[0];
            }
        }

        public string GetUnit(int index)
        {
            return this.unit[index];
        }

        /// <summary>
        /// Null for every kind except DropDownList; the array passed to the factory is returned as
        /// is.
        /// </summary>
        public string[] DropDownListChoices
        {
            get
            {
                return this.dropDownListChoices;
            }
        }

        /// <summary>
        /// First field's value; the second NumberAndText value is available only through
        /// GetValue(1).
        /// </summary>
        public string Value
        {
            get
            {
                return this.value[0];
            }
        }

        public string GetValue(int index)
        {
            return this.value[index];
        }

        /// <summary>
        /// For NumberAndText items this writes into the array that was passed to the factory, so
        /// the caller's array sees the change too.
        /// </summary>
        public void SetValue(int index, string value)
        {
            this.value[index] = value;
        }

        /// <summary>
        /// True when no field is flagged invalid. Every factory starts all flags at true, so a new
        /// item counts as valid until a row validates it.
        /// </summary>
        public bool AllFieldsValid
        {
            get
            {
                foreach (bool b in this.isValid)
                {
                    if (!b)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool IsValid(int index)
        {
            return this.isValid[index];
        }

        public void SetValid(int index, bool isValid)
        {
            this.isValid[index] = isValid;
        }

        /// <summary>
        /// Unlike the other flags, this can change after creation, switching a NumberOrTable item
        /// between its single value and its table.
        /// </summary>
        public bool UseTable
        {
            get
            {
                return useTable;
            }
            set
            {
                this.useTable = value;
            }
        }

        /// <summary>
        /// Set only by CreateNumberOrTable and null for other kinds; in table mode, validation
        /// reads the last column of each row.
        /// </summary>
        public DataTable Table
        {
            get
            {
                return table;
            }
        }

        /// <summary>
        /// Single field. The validity flag starts true whatever the value, so an empty required
        /// value is flagged only after a row control validates it.
        /// </summary>
        public static PropertyItem CreateNumerical(string title, string description, bool isRequired, bool isReadOnly, string unit, string value)
        {
            PropertyItem retval = new PropertyItem();

            retval.controlType = PropertyControlType.Numerical;
            retval.title = title;
            retval.description = description;
            retval.isRequired = isRequired;
            retval.isReadOnly = isReadOnly;
            retval.unit = new string[] { unit };
            retval.value = new string[] { value };
            retval.isValid = new bool[] { true };

            return retval;
        }

        /// <summary>
        /// Same shape as CreateNumerical but typed Text; the row checks only that a required value
        /// is non-empty, not that it is numeric.
        /// </summary>
        public static PropertyItem CreateText(string title, string description, bool isRequired, bool isReadOnly, string unit, string value)
        {
            PropertyItem retval = new PropertyItem();

            retval.controlType = PropertyControlType.Text;
            retval.title = title;
            retval.description = description;
            retval.isRequired = isRequired;
            retval.isReadOnly = isReadOnly;
            retval.unit = new string[] { unit };
            retval.value = new string[] { value };
            retval.isValid = new bool[] { true };

            return retval;
        }

        /// <summary>
        /// The choices array is kept by reference. The value is the initially shown entry and is
        /// not checked against the choices here.
        /// </summary>
        public static PropertyItem CreateDropDownList(string title, string description, bool isRequired, bool isReadOnly, string unit, string[] dropDownListChoices, string value)
        {
            PropertyItem retval = new PropertyItem();

            retval.controlType = PropertyControlType.DropDownList;
            retval.title = title;
            retval.description = description;
            retval.isRequired = isRequired;
            retval.isReadOnly = isReadOnly;
            retval.dropDownListChoices = dropDownListChoices;
            retval.unit = new string[] { unit };
            retval.value = new string[] { value };
            retval.isValid = new bool[] { true };

            return retval;
        }

        /// <summary>
        /// Throws unless all three arrays have exactly two entries. Index 0 is the field
        /// PropertyItemControl validates as a number, and index 1 is free text. The arrays are
        /// stored without copying.
        /// </summary>
        public static PropertyItem CreateNumberAndText(string title, string description, bool isRequired, bool isReadOnly, string[] fieldName, string[] unit, string[] value)
        {
            if (fieldName.Length != 2 || unit.Length != 2 || value.Length != 2)
            {
                throw new ArgumentException("Array length mismatch. One item per field is required.");
            }

            PropertyItem retval = new PropertyItem();

            retval.controlType = PropertyControlType.NumberAndText;
            retval.title = title;
            retval.description = description;
            retval.isRequired = isRequired;
            retval.isReadOnly = isReadOnly;
            retval.fieldName = fieldName;
            retval.unit = unit;
            retval.value = value;
            retval.isValid = new bool[] { true, true };

            return retval;
        }

        /// <summary>
        /// Stores both the single value and the table; useTable decides which of them row
        /// validation checks.
        /// </summary>
        public static PropertyItem CreateNumberOrTable(string title, string description, bool isRequired, bool isReadOnly, string unit, string value, bool useTable, DataTable table)
        {
            PropertyItem retval = new PropertyItem();
            retval.controlType = PropertyControlType.NumberOrTable;
            retval.title = title;
            retval.description = description;
            retval.isRequired = isRequired;
            retval.isReadOnly = isReadOnly;
            retval.unit = new string[] { unit };
            retval.value = new string[] { value };
            retval.isValid = new bool[] { true };
            retval.useTable = useTable;
            retval.table = table;
            return retval;
        }

    }
}
