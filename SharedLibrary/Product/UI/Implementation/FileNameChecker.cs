/*
 * Checks proposed video names against a fixed set of forbidden characters. Before an upload, it
 * also checks whether a file of the same name already exists at the chosen destination and asks
 * the user whether to replace it. The existence checks funnel through the
 * DoesFileExistAtDestination overloads: one fetches a publish's files from the library client, one
 * flattens publish tree items into titles, and the last compares titles against the destination
 * name carrying the source's extension. Errors and confirmations are shown as dialogs through
 * MessageUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.Utilities;
using SharedLibrary.Product.UI.ViewModels;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.Implementation
{
   public class FileNameChecker
   {
      /// <summary>
      /// Returns true and shows an error listing every forbidden character when the name contains
      /// any of them. Otherwise it returns false without a dialog.
      /// </summary>
      public static bool IsFilenameIllegalDisplayErrorMessage(string stringToCheck)
      {
         if (IsFilenameIllegal(stringToCheck))
         {
            string stringToDisplay = GetIllegalCharactersStringToDisplay();
            string errorMessageToDisplay = $"The characters below are not allowed in the video name.\n\n{stringToDisplay}";
            MessageUtility.ShowError(errorMessageToDisplay);
            return true;
         }
         return false;
      }

      public static bool IsFilenameIllegal(string stringToCheck)
      {
         char[] illegalChars = GetIllegalCharacters();

         // IndexOfAny gives -1 when no forbidden character occurs; for "clip:1" it gives 4, so the
         // name is illegal. stringToCheck must not be null.
         return (stringToCheck.IndexOfAny(illegalChars) != -1);
      }

      public static string GetIllegalCharactersStringToDisplay()
      {
         char[] illegalChars = GetIllegalCharacters();

         // Distinct keeps first-occurrence order, so the displayed list follows the array's order.
         IEnumerable<char> deDuplicated = illegalChars.Distinct();

         // Each character becomes a two-space-indented string, and the Aggregate below joins them
         // with newlines: "  :\n  /\n  \\" and so on. Aggregate has no seed, which works because
         // the array is never empty.
         IEnumerable<string> charsAsStringList = deDuplicated.Select(charToConvert => $"  {charToConvert.ToString()}");

         // Add the strings together
         return charsAsStringList.Aggregate((strOut, nextChar) => strOut + "\n" + nextChar);
      }

      /// <summary>
      /// A new array is built on every call, so no caller can change the set seen by others.
      /// </summary>
      private static char[] GetIllegalCharacters()
      {
         return new[] { ':', '/', '\\', '*', '?', '"', '<', '>', '|', '%'};
      }

      /// <summary>
      /// Returns true when the upload may go ahead, meaning either no same-named file exists in the
      /// location's publish or the user agrees to overwrite it.
      /// </summary>
      public static bool CheckForExistingFileAndConfirmOverwrite(ILibraryClient servicesProvider, string sourceFilePath, IUploadLocation uploadLocation)
      {
         if (!DoesFileExistAtDestination(servicesProvider, uploadLocation, sourceFilePath))
         {
            return true;
         }

         return ShowConfirmFileOverWriteMessage();
      }

      /// <summary>
      /// Makes the same decision, but searches the items already under the destination's publish
      /// tree root instead of querying the service.
      /// </summary>
      public static bool CheckForExistingFileAndConfirmOverwrite(CloudDestinationVm destinationVm, string sourceFilePath)
      {
         if (!DoesFileExistAtDestination(destinationVm.PublishTreeRoot.Children, destinationVm.DestinationFileName, sourceFilePath))
         {
            return true;
         }

         return ShowConfirmFileOverWriteMessage();
      }
      
      /// <summary>
      /// Makes the same decision against any given collection of publish tree items.
      /// </summary>
      private static bool CheckForExistingFileAndConfirmOverwrite(IEnumerable<PublishTreeItemVm> collection, string destinationFileName, string sourceFilePath)
      {
         if (!DoesFileExistAtDestination(collection, destinationFileName, sourceFilePath))
         {
            return true;
         }

         return ShowConfirmFileOverWriteMessage();
      }

      private static bool ShowConfirmFileOverWriteMessage()
      {
         string question = "A file with the same name already exists at this location. " +
                           Environment.NewLine +
                           $"We'll replace it with the '{FileSystemProvider.ProductName}' file if you continue.";

         QuestionResult result = MessageUtility.Ask(question);

         // Only a Yes answer counts as consent; any other result returns false.
         return result == QuestionResult.Yes;
      }

      /// <summary>
      /// Keeps the destination name when its extension matches the source's exactly; otherwise the
      /// extension is replaced. For example, ("Intro.txt", "C:\\v\\clip.mp4") and ("Intro", same
      /// path) both give "Intro.mp4". The comparison is case-sensitive, so ".MP4" against ".mp4"
      /// also gets replaced.
      /// </summary>
      public static string EnsureDestinationFileExtensionMatchesSource(string destinationFilename, string sourceFilePath)
      {
         var sourceExtension = System.IO.Path.GetExtension(sourceFilePath);
         var destinationExtension = System.IO.Path.GetExtension(destinationFilename);

         if (string.Equals(sourceExtension, destinationExtension))
         {
            return destinationFilename;
         }

         return System.IO.Path.ChangeExtension(destinationFilename, sourceExtension);
      }

      private static bool DoesFileExistAtDestination(ILibraryClient servicesProvider, IUploadLocation uploadLocation, string sourceFilePath)
      {
         var files = servicesProvider.GetFilesInPublish(uploadLocation.PublishId);

         // The name looked for comes from the upload location's publish, read as a Publish.
         return DoesFileExistAtDestination(files, (uploadLocation.Publish as Publish).FileName, sourceFilePath);
      }

      private static bool DoesFileExistAtDestination(IEnumerable<PublishTreeItemVm> collection, string destinationFileName, string sourceFileName)
      {
         // Null items are skipped. Each remaining item contributes its own OriginalTitle followed
         // by the titles of its OpenTreeItems.
         var fileNames = collection.Where(item => item != null).SelectMany(item => item.OpenTreeItems.Prepend(item)).Select(item => item.OriginalTitle);
         return DoesFileExistAtDestination(fileNames, destinationFileName, sourceFileName);
      }

      // The file keeps the source's extension at the destination, so that is the name looked for.
      private static bool DoesFileExistAtDestination(IEnumerable<string> fileNames, string destinationFileName, string sourceFileName)
      {
         string fileName = EnsureDestinationFileExtensionMatchesSource(destinationFileName, sourceFileName);
         // Names match ignoring case, so "Clip.MP4" counts as an existing "clip.mp4".
         return fileNames.Any(name => string.Equals(name, fileName, StringComparison.OrdinalIgnoreCase));
      }
   }
}
