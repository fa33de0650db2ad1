/*
 * Wraps a list of ControlSetting with the session token, declaring Token itself rather than
 * inheriting BaseRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Request body for Control Setting (Utilities).
    /// </summary>
    [DataContract]
    public class ControlSettingRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ControlSetting> oControlSettings { get; set; }
    }
}
