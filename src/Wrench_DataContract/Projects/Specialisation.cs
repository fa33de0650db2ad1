/*
 * Serializable aggregate that groups a single SpecialisationDetails record and lists of
 * SpecialisationArea, SpecialisationAttachment and SpecialisationResource rows under one
 * non-nullable PROCESS_ID. The details object and each list are null when a message omits them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Specialisation record (Projects).
    /// </summary>
    [DataContract]
    public class Specialisation
    {
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public List<SpecialisationArea> specialisationAreas { get; set; }
        [DataMember]
        public List<SpecialisationAttachment> specialisationAttachments { get; set; }
        [DataMember]
        public SpecialisationDetails specialisationDetails { get; set; }
        [DataMember]
        public List<SpecialisationResource> specialisationResources { get; set; }
    }
}
