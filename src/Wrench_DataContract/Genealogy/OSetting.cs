/*
 * Wraps a single configuration identifier, which deserializes as 0 when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// OSetting record (Genealogy).
    /// </summary>
    [DataContract]
    public class OSetting
    {
        [DataMember]
        public int CONFIG_ID { get; set; }
    }
}
