// Stand-in for Unity3dAzure.StorageServices' BlobService (Azure blob storage requests, run as coroutines).
using System;
using System.Collections;

namespace Unity3dAzure.StorageServices
{
    public class BlobService
    {
        public IEnumerator PutBlobBytes(Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename)
        {
            throw new NotImplementedException();
        }
    }
}
