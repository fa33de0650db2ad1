namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.GenerateVendorRegistrationOTP.cs.
    /// </summary>
    public static class SQLTABLE
    {
        public const string VENDOR_REGISTRATION_NOTIFICATION_POOL = "VENDOR_REGISTRATION_NOTIFICATION_POOL";
    }
}
