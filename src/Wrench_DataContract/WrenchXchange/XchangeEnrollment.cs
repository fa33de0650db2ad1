/*
 * Serializable enrollment entry with the organisation name, who asked and when, a status code and
 * a partitionKey/rowKey pair; lists of it travel in XchangeEnrollmentRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Xchange Enrollment record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeEnrollment
    {
        [DataMember]
        public string organisationName { get; set; }
        [DataMember]
        public string partitionKey { get; set; }
        [DataMember]
        public string requestedBy { get; set; }
        /// <summary>
        /// Non-nullable, so an entry sent without a time reads DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime requestedOn { get; set; }
        [DataMember]
        public string rowKey { get; set; }
        [DataMember]
        public int status { get; set; }
    }
}
