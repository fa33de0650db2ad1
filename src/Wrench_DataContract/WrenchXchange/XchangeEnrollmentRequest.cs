/*
 * Serializable request body carrying a Token string and a list of XchangeEnrollment entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Request body for Xchange Enrollment (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeEnrollmentRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<XchangeEnrollment> xchangeEnrollment { get; set; }
    }
}
