using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Dl External User record (Master).
    /// </summary>
    [DataContract]
    public class DlExternalUser
    {
    }
}
