namespace Wrench_Shared
{
    public partial class CMessage
    {
        #region Text

        /// <summary>True when the message's text holds the given text.</summary>
        public bool Contains(string sText)
        {
            return Message.Contains(sText);
        }

        #endregion
    }
}
