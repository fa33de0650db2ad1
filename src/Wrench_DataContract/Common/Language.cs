using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Common
{
    /// <summary>
    /// Language record (Common).
    /// </summary>
    [DataContract]
    public class Language
    {
    }
}
