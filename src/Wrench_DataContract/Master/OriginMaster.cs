/*
 * Full origin record with contact and address text, codes and names, and nullable settings and
 * ids. It also carries three nested parts, two VendorManagement link lists and one
 * OriginWrenchXchangeDetails object, all sent together in one contract. Each nested part is a
 * reference and may be null on its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Origin Master record (Master).
    /// </summary>
    [DataContract]
    public class OriginMaster
    {
        [DataMember]
        public string ADDL_CONTACT_DETAILS { get; set; }
        [DataMember]
        public string ADDRESS1 { get; set; }
        [DataMember]
        public string ADDRESS2 { get; set; }
        [DataMember]
        public string ADDRESS3 { get; set; }
        [DataMember]
        public string CITY { get; set; }
        [DataMember]
        public int? DEFAULT_USER_ID { get; set; }
        [DataMember]
        public string DOC_ORIGIN { get; set; }
        [DataMember]
        public string EMAIL { get; set; }
        [DataMember]
        public string FAX { get; set; }
        [DataMember]
        public int? GENERATE_CODE { get; set; }
        /// <summary>
        /// MAXIMUM_ALLOWED_FILE_SIZE is a nullable long, so values above the int limit of
        /// 2,147,483,647 still fit.
        /// </summary>
        [DataMember]
        public long? MAXIMUM_ALLOWED_FILE_SIZE { get; set; }
        [DataMember]
        public string MOBILE { get; set; }
        [DataMember]
        public int? NO_OF_LICENSE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string ORIGIN_CODE { get; set; }
        [DataMember]
        public int? ORIGIN_ID { get; set; }
        [DataMember]
        public string ORIGIN_NAME { get; set; }
        [DataMember]
        public int? ORIGIN_TYPE { get; set; }
        [DataMember]
        public string PHONE { get; set; }
        /// <summary>
        /// PROCESS_ID is the only non-nullable number in this type, so if it is omitted it arrives
        /// as 0.
        /// </summary>
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public int? SKIP_SECURITY { get; set; }
        [DataMember]
        public string USED_IN_DOCCAT { get; set; }
        /// <summary>
        /// Lowercase-named members such as originLocationLink sort after all uppercase members
        /// under ordinal member ordering.
        /// </summary>
        [DataMember]
        public List<Wrench_DataContract.VendorManagement.OriginLocationLink> originLocationLink { get; set; }
        [DataMember]
        public List<Wrench_DataContract.VendorManagement.OriginSpecialistaionLink> originSpecialistaionLink { get; set; }
        [DataMember]
        public OriginWrenchXchangeDetails originWrenchXchangeDetails { get; set; }
    }
}
