namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>Messages of structure (schema) reads; the value is the message number in the bank.</summary>
    public enum Structure
    {
        DATA_FETCH_FAILURE = 1,
        GETSCHEMA_SELECTOR = 2,
        MAINID_EXTERNAL_MAIL_FAILED = 3,
        VALIDATE_SCHEMA_ERROR = 4,
    }
}
