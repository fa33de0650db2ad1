/*
 * Data contract with an id and password; VendorRegistration carries it as vendorAuthentication.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Guest Authentication record (VendorManagement).
    /// </summary>
    [DataContract]
    public class GuestAuthentication
    {
        [DataMember]
        public string AUTHENTICATION_ID { get; set; }
        [DataMember]
        public string PASSWORD { get; set; }
    }
}
