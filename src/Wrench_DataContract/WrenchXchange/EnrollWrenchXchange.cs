using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Enroll Wrench Xchange record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class EnrollWrenchXchange
    {
        [DataMember]
        public string OTP { get; set; }
    }
}
