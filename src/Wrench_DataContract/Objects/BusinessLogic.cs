using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Objects
{
    /// <summary>
    /// Business Logic record (Objects).
    /// </summary>
    [DataContract]
    public class BusinessLogic
    {
    }
}
