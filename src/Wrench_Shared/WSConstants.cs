namespace Wrench_Shared
{
    /// <summary>
    /// The enums of CEnumerator under the name CDocument.GetTaskLinkedDocsAttachments.cs reads them by (WSConstants.DiagnosisTrigger,
    /// WSConstants.ReturnCode, WSConstants.DBManager), and its initial id value.
    /// </summary>
    public class WSConstants : CEnumerator
    {
        public const int iV_INT_ASSIGN = -1;
    }
}
