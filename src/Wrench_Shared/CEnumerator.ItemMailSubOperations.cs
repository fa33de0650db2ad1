using System;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Mail sub-operations of the item mails (Mail.MailOperationList.Item).</summary>
        public enum ItemMailSubOperations
        {
            Itemcreated = 20235,
        }
    }
}
