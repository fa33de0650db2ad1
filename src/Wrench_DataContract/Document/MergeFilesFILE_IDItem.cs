using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Merge Files FILE_IDItem record (Document).
    /// </summary>
    [DataContract]
    public class MergeFilesFILE_IDItem
    {
    }
}
