namespace NeverTranslateNS
{
    /// <summary>
    /// Marks literals that are not to be translated
    /// </summary>
    public static class NeverTranslateClass
    {
        /// <summary>
        /// Marks a literal as not to be translated
        /// </summary>
        /// <param name="text">the literal</param>
        /// <returns>the literal unchanged</returns>
        public static string NeverTranslate(string text)
        {
            // The result must equal the input, because the call only marks the literal.
            return text;
        }
    }
}
