namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>System messages of access control (AAnnn); the value is the message number in the bank.</summary>
    public enum AASystemMsg
    {
        AA001 = 1,
        AA002 = 2,
        AA003 = 3,
        AA026 = 26,
        AA032 = 32,
        AA036 = 36,
        AA038 = 38,
        AA041 = 41,
        AA050 = 50,
        AA051 = 51,
        AA056 = 56,
        AA200 = 200,
    }
}
