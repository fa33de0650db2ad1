using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// What every response of a call is (ProcessResponse and DataResponse).
    /// </summary>
    public interface IResponse
    {
    }
}
