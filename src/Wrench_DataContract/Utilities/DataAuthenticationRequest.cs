/*
 * Carries an authentication id and password for an object given by id and type, with the same
 * kinds of filter criteria and object properties that a DataRequest holds. It has no Token member
 * and does not derive from BaseRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Request body for Data Authentication (Utilities).
    /// </summary>
    [DataContract]
    public class DataAuthenticationRequest
    {
        [DataMember]
        public string AUTHENTICATION_ID { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        /// <summary>
        /// OBJECT_TYPE is a plain int while OBJECT_ID is nullable.
        /// </summary>
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public string PASSWORD { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Utilities.FilterCriteria> filterCriteria { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Utilities.ObjectProperty> objectProperties { get; set; }
    }
}
