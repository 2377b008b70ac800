// Stand-in for Unity3dAzure.StorageServices' REST responses: RestResponse, IRestResponse<T>, BlobResults and Blob.
namespace Unity3dAzure.StorageServices
{
    public class RestResponse
    {
        public bool IsError { get; private set; }
        public string ErrorMessage { get; private set; }
        public string Content { get; private set; }
        public string Url { get; private set; }
    }

    public interface IRestResponse<T>
    {
        bool IsError { get; }
        string ErrorMessage { get; }
        T Data { get; }
    }

    public class BlobResults
    {
        public Blob[] Blobs { get; private set; }
    }

    public class Blob
    {
    }
}
