namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// A destination that is a folder of the cloud library.
    /// </summary>
    public class FolderDestination : Destination
    {
        public FolderDestination()
        {
            // The base constructor runs first, so Detail and ExportCategory already exist when
            // Type is set.
            Type = "FolderDestination";
        }
    }
}
