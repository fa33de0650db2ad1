namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CSecurity.RemoveUserPropertySecurityUserWise.cs.
    /// </summary>
    public static class CMsgESecurity
    {
        public const int SecurityIDNotFound = 1;
        public const int UserInvalid = 2;
    }
}
