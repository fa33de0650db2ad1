using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Wrench_Shared;
namespace Wrench_DataContract.Master
{
    /// <summary>
    /// class to capture the record set for Origins
    /// </summary>
    [Serializable]
    [DataContract()]
    public class Origin
    {
        #region "Private Variable Declarations..."

        /// <summary>
        /// Origin id
        /// </summary>
        [NonSerialized]
        private int? originId;

        /// <summary>
        /// Origin type
        /// </summary>
        [NonSerialized]
        private Nullable<int> originType;

        /// <summary>
        /// Origin description
        /// </summary>
        [NonSerialized]
        private string originDescr;

        /// <summary>
        /// Origin longitude
        /// </summary>
        [NonSerialized]
        private Nullable<decimal> originLong;

        /// <summary>
        /// Person legal type
        /// </summary>
        [NonSerialized]
        private Nullable<int> personLegalType;
        /// <summary>
        /// Origin latitude
        /// </summary>
        [NonSerialized]
        private Nullable<decimal> originLat;

        /// <summary>
        /// Origin description regional
        /// </summary>
        [NonSerialized]
        private string originDescrRegional;

        /// <summary>
        /// favourite flag
        /// </summary>
        [NonSerialized]
        private int favouriteFlag;

        /// <summary>
        /// system flag
        /// </summary>
        [NonSerialized]
        private Nullable<int> systemFlag;

        /// <summary>
        /// Flag for Has_Facility
        /// </summary>
        [NonSerialized]
        private Nullable<int> hasFacility;

        /// <summary>
        /// Sub-entries travel only through the subOrigin property below, since this field is
        /// NonSerialized like the other backing fields and is set only via that property.
        /// </summary>
        [NonSerialized]
        private List<SubOrigin> subOriginList;


        #endregion

        #region "Getter / Setters..."

        /// <summary>
        /// Origin id
        /// </summary>
        [DataMember]
        public int? ORIGIN_ID
        {
            // The backing fields carry NonSerialized, so binary serialization drops them. The
            // DataMember properties are what data contract serialization reads and writes.
            get
            {
                return originId;
            }
            set
            {
                originId = value;
            }
        }

        /// <summary>
        /// Origin type
        /// </summary>
        [DataMember]
        public Nullable<int> ORIGIN_TYPE
        {
            // The type read from the stored record selects which security entry is checked when
            // the record is read: 0 Origin, 1 Facility, 2 Doctor, 3 MasterData. ManageSubOrigin
            // compares it with the Facility member of OriginType.
            get
            {
                return originType;
            }
            set
            {
                originType = value;
            }
        }

        /// <summary>
        /// Origin description
        /// </summary>
        [DataMember]
        public string ORIGIN_DESCR
        {
            get
            {
                return originDescr;
            }
            set
            {
                originDescr = value;
            }
        }

        /// <summary>
        /// Origin longitude
        /// </summary>
        [DataMember]
        public Nullable<decimal> ORIGIN_LONG
        {
            get
            {
                return originLong;
            }
            set
            {
                originLong = value;
            }
        }

        /// <summary>
        /// Origin latitude
        /// </summary>
        [DataMember]
        public Nullable<decimal> ORIGIN_LAT
        {
            get
            {
                return originLat;
            }
            set
            {
                originLat = value;
            }
        }

        /// <summary>
        /// Has Facility
        /// </summary>
        [DataMember]
        public Nullable<int> HAS_FACILITY
        {
            get
            {
                return hasFacility;
            }
            set
            {
                hasFacility = value;
            }
        }

        /// <summary>
        ///  Person Legal type
        /// </summary>
        [DataMember]
        public Nullable<int> PERSON_LEGAL_TYPE
        {
            get
            {
                return personLegalType;
            }
            set
            {
                personLegalType = value;
            }
        }

        /// <summary>
        /// Origin description regional
        /// </summary>
        [DataMember]
        public string ORIGIN_DESCR_REGIONAL
        {
            get
            {
                return originDescrRegional;
            }
            set
            {
                originDescrRegional = value;
            }
        }


        /// <summary>
        /// favourite flag
        /// </summary>
        [DataMember]

        public int FAVOURITE_FLAG
        {
            get
            {
                return favouriteFlag;
            }
            set
            {
                favouriteFlag = value;
            }
        }

        /// <summary>
        /// System Flag
        /// </summary>
        [DataMember]

        public Nullable<int> SYSTEM_FLAG
        {
            get
            {
                return systemFlag;
            }
            set
            {
                systemFlag = value;
            }
        }

        /// <summary>
        /// This list is null when the caller sends no sub-entries. ManageSubOrigin then writes
        /// nothing and returns Failure. ValidateManageSubOrigin then skips its sub-entry checks.
        /// </summary>
        [DataMember]
        public List<SubOrigin> subOrigin
        {
            get
            {
                return subOriginList;
            }
            set { subOriginList = value; }
        }

        [DataMember]
        public int? ENTRY_TYPE_ID { get; set; }

        [DataMember]
        public int? PLANT_ID { get; set; }

        [DataMember]
        public int? PARENT_ORIGIN_ID { get; set; }

        [DataMember]
        public int IS_TRANSMITTAL { get; set; }

        #endregion
    }

    /// <summary>
    /// class to capture sub origin list
    /// </summary>
    [Serializable]
    [DataContract()]
    public class SubOrigin
    {
        /// <summary>
        /// Sub Origin ID
        /// </summary>
        [DataMember]
        public Nullable<int> SUB_ORIGIN_ID
        {
            // A negative id on an Add is accepted only as a single Facility-typed entry. Positive
            // ids on Adds are checked against the database before any write.
            set; get;
        }
        /// <summary>
        /// Sub Origin Type
        /// </summary>
        [DataMember]
        public Nullable<int> SUB_ORIGIN_TYPE
        {
            // Only entries whose id is negative have their type compared against Facility during
            // validation.
            set; get;
        }
        /// <summary>
        /// Operation ID
        /// </summary>
        [DataMember]
        public Nullable<int> OPERATION_ID
        {
            // Only the Delete and Add operation values produce statements. Any other value is
            // skipped without a message.
            set; get;
        }
    }
}
