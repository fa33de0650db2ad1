/*
 * One plant assignment in User.userPlants, carrying PLANT_NAME alongside the ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Plants record (Master).
    /// </summary>
    [DataContract]
    public class UserPlants
    {
        /// <summary>
        /// IS_DEFAULT and the id members are plain int, so omitted values read as 0 rather than
        /// null.
        /// </summary>
        [DataMember]
        public int IS_DEFAULT { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int PLANT_ID { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
        [DataMember]
        public string PLANT_NAME { get; set; }
    }
}
