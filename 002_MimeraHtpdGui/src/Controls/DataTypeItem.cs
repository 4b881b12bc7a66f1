/*
 * A value type pairing a data type name with a status and a collect-only flag, with value equality
 * over all three fields so copies compare equal whenever their contents match.
 */
using System;

namespace Mimera.Htpd.Gui.Controls {
    public struct DataTypeItem {
        private string dataType;
        private DataTypeItemStatus status;
        private bool onlyCollectData;

        /// <summary>
        /// The flag starts false, so items built here compare equal only to items whose flag is
        /// also false.
        /// </summary>
        public DataTypeItem(string dataType, DataTypeItemStatus status) {
            this.dataType = dataType;
            this.status = status;
            this.onlyCollectData = false;
        }

        public string DataType {
            get { return this.dataType; }
            set { this.dataType = value; }
        }

        public DataTypeItemStatus Status {
            get { return this.status; }
            set { this.status = value; }
        }

        public bool OnlyCollectData {
            get { return this.onlyCollectData; }
            set { this.onlyCollectData = value; }
        }

        public override bool Equals(object obj) {
            return (obj is DataTypeItem) && this.Equals((DataTypeItem)obj);
        }

        /// <summary>
        /// String == compares contents by ordinal value, and two null names count as equal.
        /// </summary>
        public bool Equals(DataTypeItem item) {
            return this.status == item.status
                && this.dataType == item.dataType
                && this.onlyCollectData == item.onlyCollectData;
        }

        public override int GetHashCode() {
            // A null name adds 0 to the XOR, so items that are equal under Equals always get equal
            // hash codes.
            return this.status.GetHashCode() ^ (this.dataType == null ? 0 : this.dataType.GetHashCode()) ^ this.onlyCollectData.GetHashCode();
        }

        public static bool operator ==(DataTypeItem item1, DataTypeItem item2) {
            return item1.Equals(item2);
        }

        public static bool operator !=(DataTypeItem item1, DataTypeItem item2) {
            return !item1.Equals(item2);
        }
    }
}
