/*
 * Holds the main record of one part as a data contract, with identifiers, descriptions, nine
 * dimension values, weight, cost, dates and flags. Most members are nullable so a caller can leave
 * them out. OPERATION_ID, REV_NO_INDEX, SHAPE_ID, PART_TYPE_ID and WEIGHT_UOM_ID are plain ints
 * that read back as 0 when absent. Part carries one of these records in PartInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Info record (Part).
    /// </summary>
    [DataContract]
    public class PartInfo
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// Nullable here, though Part.PART_ID beside it is not, so this copy can stay null while
        /// the outer one is set.
        /// </summary>
        [DataMember]
        public int? PART_ID { get; set; }
        [DataMember]
        public string COMMENT_ON_CURRENT_STATUS { get; set; }
        /// <summary>
        /// DIM_VALUE_1 to DIM_VALUE_9 are independent nullable decimals, so any of them may be set
        /// without the others.
        /// </summary>
        [DataMember]
        public decimal? DIM_VALUE_1 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_2 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_3 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_4 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_5 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_6 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_7 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_8 { get; set; }
        [DataMember]
        public decimal? DIM_VALUE_9 { get; set; }
        [DataMember]
        public int? INT_REV_NO { get; set; }
        [DataMember]
        public string OLD_PART_NO { get; set; }
        [DataMember]
        public string PART_NO { get; set; }
        [DataMember]
        public int? PLANT_ID { get; set; }
        [DataMember]
        public int REV_NO_INDEX { get; set; }
        [DataMember]
        public int SHAPE_ID { get; set; }
        [DataMember]
        public int? APPROVAL_MODE { get; set; }
        [DataMember]
        public int? CR_ID { get; set; }
        /// <summary>
        /// END_OF_LIFE and VALID_FROM are nullable DateTime values, so either may be omitted.
        /// </summary>
        [DataMember]
        public DateTime? END_OF_LIFE { get; set; }
        [DataMember]
        public int? GENO_KEY { get; set; }
        [DataMember]
        public string PART_DESC { get; set; }
        [DataMember]
        public string PART_LONG_DESC { get; set; }
        [DataMember]
        public int PART_TYPE_ID { get; set; }
        [DataMember]
        public int? REV_SERIES_ID { get; set; }
        [DataMember]
        public int? SOURCE_ID { get; set; }
        [DataMember]
        public decimal? UNIT_WEIGHT { get; set; }
        [DataMember]
        public int? UOM_ID { get; set; }
        [DataMember]
        public DateTime? VALID_FROM { get; set; }
        [DataMember]
        public int WEIGHT_UOM_ID { get; set; }
        [DataMember]
        public int? WF_TEAM_ID { get; set; }
        [DataMember]
        public string CLBTR_PART_NO { get; set; }
        /// <summary>
        /// COST is a decimal and CURRENCY is a separate string; nothing in this contract ties the
        /// two together.
        /// </summary>
        [DataMember]
        public decimal? COST { get; set; }
        [DataMember]
        public string CURRENCY { get; set; }
        [DataMember]
        public int? IMAGE_FILE_ID { get; set; }
        /// <summary>
        /// The IS_ members are nullable ints rather than bools, so each has three states: null, 0
        /// or any other number.
        /// </summary>
        [DataMember]
        public int? IS_APPROVAL_REQD { get; set; }
        [DataMember]
        public int? IS_ASSEMBLY { get; set; }
        [DataMember]
        public int? IS_CIR_REF_REQD { get; set; }
        [DataMember]
        public int? IS_CONFIGURABLE { get; set; }
        [DataMember]
        public string MANUFACTURER_PART_NO { get; set; }
        /// <summary>
        /// A decimal, so a fractional value such as 12.5 is kept.
        /// </summary>
        [DataMember]
        public decimal? PERCENT_COMPLETED { get; set; }
        [DataMember]
        public string SIZE_DIMENSIONS { get; set; }
    }
}
