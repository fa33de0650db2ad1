using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>XchangeMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum XchangeMessage
        {
            FETCHLISTERROR = 1,
            NULL_WRENCH_SYSTEM_ID = 2,
        }

        /// <summary>XChangeRequestXrefPropertyType values as the callers name them; spellings of one name are aliases.</summary>
        public enum XChangeRequestXrefPropertyType
        {
            TRANSACTION = 1,
            XCHANGE = 2,
        }

        /// <summary>XChangeStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum XChangeStatus
        {
            CaseItem_Object = 1,
        }

        /// <summary>XERDataEntity values as the callers name them; spellings of one name are aliases.</summary>
        public enum XERDataEntity
        {
        }

        /// <summary>xWalk values as the callers name them; spellings of one name are aliases.</summary>
        public enum xWalk
        {
        }
    }
}
