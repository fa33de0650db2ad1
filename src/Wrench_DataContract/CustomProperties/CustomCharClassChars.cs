/*
 * Describes one characteristic in a class link by CHAR_ID, with IS_MANDATORY, INHERIT_ON_REVISE
 * and MULTIPLE_LOV as nullable ints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Custom Char Class Chars record (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomCharClassChars
    {
        [DataMember]
        public int? CHAR_ID { get; set; }
        [DataMember]
        public int? INHERIT_ON_REVISE { get; set; }
        [DataMember]
        public int? IS_MANDATORY { get; set; }
        /// <summary>
        /// A string here, while CustomCharClassLinkMaster declares a member of the same name as
        /// int?, so values of the two are not interchangeable on the wire.
        /// </summary>
        [DataMember]
        public string IS_OBSOLETE { get; set; }
        [DataMember]
        public int? MULTIPLE_LOV { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
