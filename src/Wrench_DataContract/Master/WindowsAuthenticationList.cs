using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Windows Authentication List record (Master).
    /// </summary>
    [DataContract]
    public class WindowsAuthenticationList
    {
    }
}
