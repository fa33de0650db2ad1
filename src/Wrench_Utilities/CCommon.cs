using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// Status and object codes shared by the change management callers.
    /// </summary>
    public static class CCommon
    {
        #region Nested types

        /// <summary>Status of a change request.</summary>
        public enum ChangeManagementRequest_Status
        {
            CREATED = CEnumerator.ChangeProposal.CrRequestStatus.NEW,
            COMPLETED = CPLMEnumerator.CR.Request_Status.Complete,
            CANCELLED = 3,
            FORCECLOSED = 4,
        }

        /// <summary>Status of an object within a change request. RevokeRequest sets a request back to CREATED, the status
        /// CreateCR gives a new one; COMPLETED is the Complete request ApproveCR counts.</summary>
        public enum ChangeManagementObject_RequestStatus
        {
            CREATED = (int)CEnumerator.ChangeProposal.CrRequestStatus.NEW,
            COMPLETED = (int)CPLMEnumerator.CR.Request_Status.Complete,
            DECLINED = 3,
        }

        /// <summary>Object types a change request holds (the values of CEnumerator.Objects).</summary>
        public enum Objects
        {
            DOCUMENT = (int)CEnumerator.Objects.DOCUMENT,
            PART = (int)CEnumerator.Objects.PART,
            BOM_SET = (int)CEnumerator.Objects.BOM,
        }

        #endregion
    }
}
