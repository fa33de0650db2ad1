using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Message To User record (Master).
    /// </summary>
    [DataContract]
    public class MessageToUser
    {
    }
}
