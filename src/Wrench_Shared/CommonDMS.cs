namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTransmittal.19.cs.
    /// </summary>
    public enum CommonDMS
    {
        GetDocumentDetails = 2,
    }
}
