/*
 * Message payload that extends ProcessRequest, so any data members of that base class are sent
 * along with these. It carries subject and message text, display and popup settings, and
 * ListOfUsers as plain ints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Message To Users record (Master).
    /// </summary>
    [DataContract]
    public class MessageToUsers : ProcessRequest
    {
        [DataMember]
        public int? DISPLAY_MODE { get; set; }
        [DataMember]
        public List<int> ListOfUsers { get; set; }
        [DataMember]
        public string MESSAGE { get; set; }
        [DataMember]
        public int MESSAGE_ID { get; set; }
        [DataMember]
        public int? POPUP_STATUS { get; set; }
        [DataMember]
        public string SUBJECT { get; set; }
    }
}
