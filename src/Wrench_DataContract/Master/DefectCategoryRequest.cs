/*
 * Request body carrying a token, a list of DefectCategory records and an optional bulk operation
 * id that is set once for the whole request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Defect Category (Master).
    /// </summary>
    [DataContract]
    public class DefectCategoryRequest
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<DefectCategory> defectCategories { get; set; }
    }
}
