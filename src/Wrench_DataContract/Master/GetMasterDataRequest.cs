/*
 * Request naming a master and an object by int id, with free-text Criteria and a Token. MasterId
 * and ObjectId are non-nullable, so omitting either sends 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Get Master Data (Master).
    /// </summary>
    [DataContract]
    public class GetMasterDataRequest
    {
        [DataMember]
        public string Criteria { get; set; }
        [DataMember]
        public int MasterId { get; set; }
        [DataMember]
        public int ObjectId { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
