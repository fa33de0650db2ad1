namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Queries of the templates SQL bank read by the vendor registration; the value is the query number.</summary>
        public enum TemplatesSql
        {
            GetVendorRegistration = 101,
            UpdateVendorRegistration = 102,
        }

        /// <summary>Sub-operations of template mails.</summary>
        public enum TemplatesSubOperations
        {
            UpdationOfTemplates = 1,
        }
    }
}
