// Stand-in for Unity3dAzure.StorageServices' StorageServiceClient (an Azure storage account and its key).
namespace Unity3dAzure.StorageServices
{
    public class StorageServiceClient
    {
        private string account;
        private string accessKey;

        public StorageServiceClient(string account, string accessKey)
        {
            this.account = account;
            this.accessKey = accessKey;
        }

        public BlobService GetBlobService()
        {
            return new BlobService();
        }
    }
}
