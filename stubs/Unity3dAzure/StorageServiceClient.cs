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

        // The account's blob service, at Azure's blob address for the account. The key would sign the requests;
        // the web stand-in asks for no signature.
        public BlobService GetBlobService()
        {
            return new BlobService("https://" + account + ".blob.core.windows.net/");
        }
    }
}
