/*
 * Builds an Azure Storage blob client from fixed account settings and starts a coroutine on the
 * Dont_Destroy_Creator instance that fetches a leaderboard over HTTP, posting the text or a
 * failure line to Window_DebugMessages. Two callbacks format blob listing and blob upload results
 * for the same message window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class AzureBlobTest {

    private string storageAccount;
    private string accessKey;
    private string container;

    private Unity3dAzure.StorageServices.StorageServiceClient client;
    private Unity3dAzure.StorageServices.BlobService blobService;

    public AzureBlobTest() {
	Window_DebugMessages.AddMessage("AzureBlobTest");

	storageAccount = "examplestorageaccount";
	accessKey = "YOUR_STORAGE_ACCESS_KEY";
	container = "unity";

	client = new Unity3dAzure.StorageServices.StorageServiceClient(storageAccount, accessKey);
	blobService = client.GetBlobService();

	Dont_Destroy_Creator.instance.StartCoroutine(DownloadBlob());

    }

    IEnumerator DownloadBlob() {
	string url = "http://localhost:63977/leaderboard/top/challenge";

	WWW www = new WWW(url);
	// Yielding the WWW suspends the coroutine until the request finishes; error is non-null when
	// it failed.
	yield return www;

	if (www.error != null) {
	    Window_DebugMessages.AddMessage("Could not contact Azure");
	} else {
	    Window_DebugMessages.AddMessage(www.text);
	}
    }

    private void ListBlobsCompleted(Unity3dAzure.StorageServices.IRestResponse<Unity3dAzure.StorageServices.BlobResults> response) {
	if (response.IsError) {
	    Window_DebugMessages.AddMessage("Failed to get list of blobs; List blob error: " + response.ErrorMessage);
	} else {
	    // Reports the number of blobs in the response twice in one message.
	    Window_DebugMessages.AddMessage("Loaded blobs: " + response.Data.Blobs.Length + "; " + "Loaded blobs: " + response.Data.Blobs.Length);
	}
    }

    private void PutBlobBytesCompleted(Unity3dAzure.StorageServices.RestResponse response) {
	if (response.IsError) {
	    Window_DebugMessages.AddMessage(response.ErrorMessage + " Error putting blob audio:" + response.Content);
	} else {
	    Window_DebugMessages.AddMessage(response.Url + " Put image blob:" + response.Content);
	}
    }
}
