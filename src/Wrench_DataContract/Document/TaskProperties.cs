using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Task Properties record (Document).
    /// </summary>
    [DataContract]
    public class TaskProperties
    {
    }
}
