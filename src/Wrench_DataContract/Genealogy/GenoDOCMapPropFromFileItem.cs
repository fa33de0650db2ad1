/*
 * Carries number and position bounds next to an OBJECT_PROPERTIES value and an operation
 * identifier. Every bound is a string, so consumers must parse them before doing arithmetic, and
 * nothing here rejects an empty or non-numeric value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno DOCMap Prop From File Item record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDOCMapPropFromFileItem
    {
        [DataMember]
        public string NUMBER_FROM { get; set; }
        [DataMember]
        public string NUMBER_LENGTH { get; set; }
        [DataMember]
        public string NUMBER_TO { get; set; }
        [DataMember]
        public string OBJECT_PROPERTIES { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string POSITION_FROM { get; set; }
        [DataMember]
        public string POSITION_TO { get; set; }
    }
}
