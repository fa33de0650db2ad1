/*
 * Extends ProcessResponse with a record id and a string value for write results.
 */
using Wrench_DataContract.Utilities;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    [DataContract]
    public class MasterDataResponse : ProcessResponse
    {
        [DataMember]
        public int RecordId { get; set; }
        [DataMember]
        public string StringValue { get; set; }
    }
}
