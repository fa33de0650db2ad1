namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTransmittal.ManageTransmitalQueue.cs.
    /// </summary>
    public enum CommonDMS
    {
        GetDocumentDetails = 2,
    }
}
