/*
 * The three answers MessageUtility.Ask can return to its callers.
 */
namespace SharedLibrary.Product.UI.Utilities
{
    public enum QuestionResult
    {
        Yes,
        No,
        Cancel
    }
}
