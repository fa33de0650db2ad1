using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Answer of the cost-code calls (a ProcessResponse).
    /// </summary>
    [DataContract]
    public class CostCodeReponse : ProcessResponse
    {
    }
}
