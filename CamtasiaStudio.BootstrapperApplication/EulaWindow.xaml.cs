/*
 * Shows the EULA, held as an RTF string resource, in a rich text box, and opens clicked links in
 * their default program. The constructor writes the string into a memory stream and loads it as
 * RTF.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;

using CSBA.Properties;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for EulaWindow.xaml
    /// </summary>
    public partial class EulaWindow : Window
    {
        public EulaWindow()
        {
            InitializeComponent();
            TextRange documentTextRange = new TextRange(EulaRichTextBox.Document.ContentStart, EulaRichTextBox.Document.ContentEnd);
            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(ms))
                {
                    writer.Write(Properties.Resources.ObsaDex_Camtasia_Studio_EULA);
                    writer.Flush();
                    // Rewind after flushing, or Load would start at the end of the stream and read
                    // nothing.
                    ms.Seek(0, SeekOrigin.Begin);
                    documentTextRange.Load(ms, System.Windows.DataFormats.Rtf);
                }
            }
            // Set on the box itself, so RequestNavigate events bubbling up from any link in the
            // loaded document reach this one handler.
            EulaRichTextBox.AddHandler(Hyperlink.RequestNavigateEvent, new RoutedEventHandler(HandleRequestNavigate));
        }

        private void HandleRequestNavigate(object sender, RoutedEventArgs args)
        {
            if (args is RequestNavigateEventArgs)
            {
                RequestNavigateEventArgs rneArgs = (RequestNavigateEventArgs)args;

                // Passing the URI string lets the shell open it with its associated program.
                Process.Start(rneArgs.Uri.ToString());
            }
        }
    }
}
