using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Data Object record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class DataObject
    {
    }
}
