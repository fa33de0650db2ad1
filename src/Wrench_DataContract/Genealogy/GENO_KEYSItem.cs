using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// GENO_KEYSItem record (Genealogy).
    /// </summary>
    [DataContract]
    public class GENO_KEYSItem
    {
    }
}
