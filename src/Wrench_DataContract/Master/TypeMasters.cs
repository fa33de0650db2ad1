/*
 * One type entry: a TypeMasterHeader, its TypeMasterMailTemplate rows and a nullable PROCESS_ID;
 * TypeMasterRequest sends a list of these with a Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Type Masters record (Master).
    /// </summary>
    [DataContract]
    public class TypeMasters
    {
        [DataMember]
        public TypeMasterHeader TypeMasterHeader { get; set; }
        [DataMember]
        public List<TypeMasterMailTemplate> TypeMasterMailTemplates { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
