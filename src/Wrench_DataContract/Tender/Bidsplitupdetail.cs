using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Bidsplitupdetail record (Tender).
    /// </summary>
    [DataContract]
    public class Bidsplitupdetail
    {
    }
}
