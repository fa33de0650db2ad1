namespace PelvaNix.MetaData
{
    /// <summary>
    /// Numbers of the custom-property queries of the MetaDataBank module, read by CDocument_Delete.cs.
    /// </summary>
    public enum MetaData
    {
        DeleteCustomObjectRevHist = 1,
        DeleteCustomPropVerHist = 2,
        DeleteCustomProperty = 3,
        DeleteCustomPropertyValue = 4,
    }
}
