namespace Wrench_DataContract.VendorManagement
{
    /// <summary>Tables of vendor prequalification (each member's name is the table name).</summary>
    public enum Tables
    {
        VENDOR_PREQUALIFICATION_HDR,
        VENDOR_PREQUALIFICATION_DTL,
        TEMPLATE_PROPERTIES,
    }
}
