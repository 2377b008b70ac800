// Stand-in for Unity3dAzure.StorageServices' BlobService (Azure blob storage requests, run as coroutines).
using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity3dAzure.StorageServices
{
    public class BlobService
    {
        // The storage account's blob address; its containers are folders under it.
        private readonly string address;

        internal BlobService(string address)
        {
            this.address = address;
        }

        // Stores the bytes as the blob resourcePath/filename with an HTTP PUT, then hands the reply to callback.
        public IEnumerator PutBlobBytes(Action<RestResponse> callback, byte[] bytes, string resourcePath, string filename)
        {
            Task<RestResponse> put = Put(address + resourcePath + "/" + filename, bytes);
            while (!put.IsCompleted) yield return null;
            callback(put.Result);
        }

        private static async Task<RestResponse> Put(string url, byte[] bytes)
        {
            HttpRequestMessage request = WWW.StandInRequest(HttpMethod.Put, url);
            if (request == null) return new RestResponse(WWW.NoNetwork, "", url);
            request.Content = new ByteArrayContent(bytes);
            try
            {
                using (HttpResponseMessage response = await WWW.client.SendAsync(request))
                {
                    string content = await response.Content.ReadAsStringAsync();
                    return new RestResponse(response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase, content, url);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return new RestResponse(e.Message, "", url);
            }
        }
    }
}
