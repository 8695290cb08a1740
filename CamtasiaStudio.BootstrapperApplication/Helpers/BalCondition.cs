namespace CSBA.Helpers
{
    /// <summary>
    /// A launch condition of the bundle (WixBalCondition) and the message shown when it is not met
    /// </summary>
    public class BalCondition
    {
        /// <summary>
        /// Both are stored unchecked; a missing XML attribute arrives here as null, and nothing
        /// here rejects it.
        /// </summary>
        public BalCondition(string condition, string message)
        {
            this.Condition = condition;
            this.Message = message;
        }

        /// <summary>
        /// Gets the condition Burn evaluates
        /// </summary>
        public string Condition { get; private set; }

        /// <summary>
        /// Gets the message, which Burn formats, shown when the condition is false
        /// </summary>
        public string Message { get; private set; }
    }
}
