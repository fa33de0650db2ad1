namespace Wrench_DataContract.VendorManagement
{
    /// <summary>Columns of VENDOR_PREQUALIFICATION_DTL (each member's name is the column name).</summary>
    public enum VENDOR_PREQUALIFICATION_DTL
    {
        PREQUALIFICATION_DTL_ID,
        STATUS,
    }
}
