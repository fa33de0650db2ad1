namespace Wrench_DataContract.VendorManagement
{
    /// <summary>Columns of TEMPLATE_PROPERTIES (each member's name is the column name).</summary>
    public enum TEMPLATE_PROPERTIES
    {
        MAX_SCORE,
    }
}
