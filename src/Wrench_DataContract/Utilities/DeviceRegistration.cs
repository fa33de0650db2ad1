/*
 * Holds an external device id string, a nullable device type and a registration code, the same
 * kind of code that CustomAPI carries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Device Registration record (Utilities).
    /// </summary>
    [DataContract]
    public class DeviceRegistration
    {
        [DataMember]
        public int? DEVICE_TYPE { get; set; }
        [DataMember]
        public string EXTERNAL_DEVICE_ID { get; set; }
        [DataMember]
        public string REGISTRATION_CODE { get; set; }
    }
}
