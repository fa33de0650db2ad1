namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CCustomProperties.ValidateDataSaveCustomProperties.cs, CTransmittal.UpdateTransmittal.cs.
    /// </summary>
    public static class CommonConstants
    {
        public const bool ApplyClientTimeZone = true;
        // The address book owner's object type: the user, under which ManageAddressBook (CUtility.ManageAddressBook) reads OBJECT_ID as a login; it was its own name.
        public const int CONTACT_DETAIL_USER = (int)CEnumerator.Objects.USER;
        public const int OBJECT_TYPE_TR = (int)CEnumerator.Objects.Transmittal;
        public const int PRIMARY = 1;
    }
}
