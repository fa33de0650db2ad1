namespace Wrench_DataContract.VendorManagement
{
    /// <summary>Columns of VENDOR_PREQUALIFICATION_HDR (each member's name is the column name).</summary>
    public enum VENDOR_PREQUALIFICATION_HDR
    {
        PREQUALIFICATION_REF_NO,
        SUBMISSION_DUE_DATE,
        STATUS,
    }
}
