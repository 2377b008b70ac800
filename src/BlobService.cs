/// <summary>
/// The Azure blob service and container that ChallengeLeaderboardPlayer uploads player profiles to.
/// Files that import Unity3dAzure.StorageServices reach this global class first, so its own service
/// type is written out in full.
/// </summary>
public static class BlobService {

    public static Unity3dAzure.StorageServices.BlobService blobService;
    public static string container;

}
