// Stand-in for Unity3dAzure.StorageServices' REST responses: RestResponse, IRestResponse<T>, BlobResults and Blob.
namespace Unity3dAzure.StorageServices
{
    public class RestResponse
    {
        public bool IsError { get; private set; }
        public string ErrorMessage { get; private set; }
        public string Content { get; private set; }
        public string Url { get; private set; }

        // A reply to a request to url: an error when errorMessage is set.
        internal RestResponse(string errorMessage, string content, string url)
        {
            IsError = errorMessage != null;
            ErrorMessage = errorMessage;
            Content = content;
            Url = url;
        }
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
