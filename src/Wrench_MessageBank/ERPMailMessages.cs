namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CTender.35.cs.
    /// </summary>
    public static class ERPMailMessages
    {
        public const int ERP_MAIL_ERROR1 = 1;
    }
}
