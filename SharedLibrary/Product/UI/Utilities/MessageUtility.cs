/*
 * Shows modal WPF message boxes captioned with the trademarked product name, one for errors and
 * one for yes/no/cancel questions whose answer is mapped onto QuestionResult.
 */
using System.Windows;
using SharedLibrary.Product.UI.Resources;

namespace SharedLibrary.Product.UI.Utilities
{
    /// <summary>
    /// Puts up the product's message boxes.
    /// </summary>
    public static class MessageUtility
    {
        public static void ShowError(string message)
        {
            MessageBox.Show(message, Program.ProductNameWithTrademark, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static QuestionResult Ask(string question)
        {
            var result = MessageBox.Show(question, Program.ProductNameWithTrademark, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                return QuestionResult.Yes;
            }
            // Any result other than Yes or No maps to Cancel.
            return result == MessageBoxResult.No ? QuestionResult.No : QuestionResult.Cancel;
        }
    }
}
