namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>
    /// Messages of structure (schema) reads; the value is the message number in the bank. Only CMail.cs reads them, on
    /// module MAIL, whose low numbers the other CMail pieces read as their own messages (1 wraps an error text), so
    /// these take numbers of their own.
    /// </summary>
    public enum Structure
    {
        DATA_FETCH_FAILURE = 9511,
        GETSCHEMA_SELECTOR = 9512,
        MAINID_EXTERNAL_MAIL_FAILED = 9513,
        VALIDATE_SCHEMA_ERROR = 9514,
    }
}
