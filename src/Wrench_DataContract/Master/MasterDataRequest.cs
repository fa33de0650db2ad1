/*
 * Carries one master-data write: the target MasterId, an Operation code, and InputMasterData as a
 * list of tables, each a list of rows keyed by column name.
 */
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    [DataContract]
    public class MasterDataRequest : BaseRequest
    {
        [DataMember]
        public int Operation { get; set; }/* 1--Insert, 2--Update, 3--Delete*/
        [DataMember]
        public int MasterId { get; set; }
        [DataMember]
        public List<List<Dictionary<string, object>>> InputMasterData { get; set; } = new List<List<Dictionary<string, object>>>();
        [DataMember]
        public MasterConfigParameters masterConfigParameters { get; set; }
    }
}
