namespace SharedLibrary.Product.Services.Clients
{
    /// <summary>
    /// A cloud place the customer can share a production to.
    /// </summary>
    public interface ICloudPlace : IUploadLocation
    {
    }
}
