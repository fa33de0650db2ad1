namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.ClearCustomerWorkSpceInformation.cs.
    /// </summary>
    public static class Cabinet
    {
        public enum Messages
        {
            InsufficienSchema = 1,
        }
    }
}
