/*
 * Wraps a list of ChangeRequest entries and a Token string into one request body. ChangeRequests
 * sorts before Token in the serializer's ordinal name order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Request body for Change Request (Cost).
    /// </summary>
    [DataContract]
    public class ChangeRequestRequest
    {
        [DataMember]
        public List<ChangeRequest> ChangeRequests { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
