internal unsafe partial class Module1
{
    // Hands a string to the native caller in two steps: with no buffer, or one smaller than the string and its
    // terminator, *nSize gets the size needed (in characters, terminator included); otherwise the string is copied.
    internal static void GoogleDriveTwoStepRequiredStringSave(ref string strValue, char* pstrBuffer, int* nSize)
    {
        string tempValue = strValue ?? string.Empty;

        // nSize must never be null, even on the sizing call. Example: "abc" needs 4; with *nSize 3
        // nothing is copied and *nSize becomes 4. A successful copy leaves *nSize unchanged.
        if (pstrBuffer == null || *nSize < tempValue.Length + 1)
        {
            *nSize = tempValue.Length + 1;
            return;
        }

        for (int i = 0; i < tempValue.Length; i++)
        {
            pstrBuffer[i] = tempValue[i];
        }

        pstrBuffer[tempValue.Length] = '\0';
    }
}
