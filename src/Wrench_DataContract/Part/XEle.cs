using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// XEle record (Part).
    /// </summary>
    [DataContract]
    public class XEle
    {
        [DataMember]
        public ParentDoc ParentDoc { get; set; }
    }
}
