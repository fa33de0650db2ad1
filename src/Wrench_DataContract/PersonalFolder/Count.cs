/*
 * Wraps a single integer TOTAL as a data contract; TOTAL reads as 0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Count record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class Count
    {
        [DataMember]
        public int TOTAL { get; set; }
    }
}
