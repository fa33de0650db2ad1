namespace Wrench_DataContract.VendorManagement
{
    /// <summary>Columns of VENDOR_PREQUALIFICATION_PROPERTIES_HDR (each member's name is the column name).</summary>
    public enum VENDOR_PREQUALIFICATION_PROPERTIES_HDR
    {
        PROPERTY_ID,
        PROPERTY_VALUE,
        PROPERTY_INFO,
        LOV_ID,
        LOV_VALUE,
        TEMPLATE_PROPERTY_ID,
    }
}
