/// <summary>
/// The Azure blob service and container that ChallengeLeaderboardPlayer uploads player profiles to: the
/// storage account of AzureBlobTest, and its "unity" container, which ChallengeLeaderboardPlayer reads back.
/// Files that import Unity3dAzure.StorageServices reach this global class first, so its own service
/// type is written out in full.
/// </summary>
public static class BlobService {

    public static Unity3dAzure.StorageServices.BlobService blobService = new Unity3dAzure.StorageServices.StorageServiceClient("examplestorageaccount", "YOUR_STORAGE_ACCESS_KEY").GetBlobService();
    public static string container = "unity";

}
