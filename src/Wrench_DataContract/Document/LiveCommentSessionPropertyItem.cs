using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Comment Session Property Item record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentSessionPropertyItem
    {
    }
}
