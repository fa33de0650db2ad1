/*
 * Describes one image file by optional id, name and URL, tagged with an operation id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Boq Item Image record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BoqItemImage
    {
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        /// <summary>
        /// Non-nullable, so it is 0 whenever the sender leaves it out.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
