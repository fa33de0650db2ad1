namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.47.cs.
    /// </summary>
    public enum OTMSQLS
    {
        GET_USER_NAME = 1,
    }
}
