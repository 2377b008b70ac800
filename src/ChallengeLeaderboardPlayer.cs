/*
 * Caches one player object per id and fetches each player's name and avatar from a blob store. A
 * blob holds a 2-byte length, then a UTF-8 "id|name|textureLength" header, then PNG bytes. GetName
 * and GetAvatar either answer at once or queue the callback and start one shared download.
 * DownloadPlayerBlob or SetInfo later invokes and clears both queues, and SetInfo also writes the
 * same layout back through UploadPlayerBlob.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Unity3dAzure.StorageServices;
using CodeMonkey.Utils;

public class ChallengeLeaderboardPlayer {
    
    private const string URL_BLOB_CONTAINER = "https://storage.example/unity/";

    /// <summary>
    /// Never pruned. GetPlayer searches it linearly, so each id maps to a single object.
    /// </summary>
    private static List<ChallengeLeaderboardPlayer> loadedPlayerList = new List<ChallengeLeaderboardPlayer>();

    private string id;
    private string name;
    private Texture2D avatar;
    /// <summary>
    /// Prevents parallel downloads for one player. It is cleared only at the end of a fully parsed
    /// blob.
    /// </summary>
    private bool alreadyDownloadingBlob;

    private MyUtils.DelVoid_String OnGetName;
    private MyUtils.DelVoid_Texture2D OnGetAvatar;


    private ChallengeLeaderboardPlayer(string id) {
        this.id = id;
        this.name = null;
    }

    // Get current player
    public static ChallengeLeaderboardPlayer GetPlayer() {
        return GetPlayer(ChallengeLeaderboard.GetPlayerId());
    }

    public static ChallengeLeaderboardPlayer GetPlayer(string playerId) {
        // Find Player in loaded list
        foreach (var item in loadedPlayerList) {
            if (item.id == playerId) return item;
        }

        // Create new Player
        ChallengeLeaderboardPlayer newPlayer = new ChallengeLeaderboardPlayer(playerId);
        loadedPlayerList.Add(newPlayer);
        return newPlayer;
    }

    public bool IsMe() {
        return id == ChallengeLeaderboard.GetPlayerId();
    }

    /// <summary>
    /// Both a null and an empty name count as missing. Callbacks accumulate in the multicast
    /// delegate until a download or SetInfo invokes and clears them.
    /// </summary>
    public void GetName(MyUtils.DelVoid_String OnGetName) {
        if (name == null || name == string.Empty) {
            this.OnGetName += OnGetName;
            // Name not defined
            if (!alreadyDownloadingBlob) {
                alreadyDownloadingBlob = true;
                Dont_Destroy_Creator.instance.StartCoroutine(DownloadPlayerBlob());
            }
        } else {
            // Response with current name
            OnGetName(name);
        }
    }

    public void GetAvatar(MyUtils.DelVoid_Texture2D OnGetAvatar) {
        if (avatar == null) {
            this.OnGetAvatar += OnGetAvatar;
            // Texture not defined
            if (!alreadyDownloadingBlob) {
                alreadyDownloadingBlob = true;
                Dont_Destroy_Creator.instance.StartCoroutine(DownloadPlayerBlob());
            }
        } else {
            // Response with current Texture
            OnGetAvatar(avatar);
        }
    }

    // Set new Player Info in the Leaderboard App Cloud
    public void SetInfo(string name, Texture2D texture) {
        // Sanitised before storing, so the "|" header separator can never appear in the uploaded
        // name.
        name = ChallengeLeaderboard.ValidateCharacters(name);

        this.name = name;
        // The avatar is rebuilt from a PNG of the given texture, and that rebuilt object is what
        // both the upload and the callbacks use.
        this.avatar = Workshop.LoadTexture(texture.EncodeToPNG());
        
        UploadPlayerBlob();
        Debug.Log(OnGetAvatar);
        if (OnGetAvatar != null) OnGetAvatar.Invoke(avatar);
        if (OnGetName != null) OnGetName.Invoke(name);
        OnGetAvatar = null;
        OnGetName = null;
    }

    // Upload Player Bytes Blob
    public void UploadPlayerBlob() {
        byte[] textureBytes = avatar.EncodeToPNG();

        string nameAndLengthString = id + "|" + name + "|" + textureBytes.Length;
        byte[] nameAndLengthBytes = System.Text.Encoding.UTF8.GetBytes(nameAndLengthString);

        // Create Uploadable Byte Array
        List<byte> uploadBytes = new List<byte>();
        // Stored as a short, which DownloadPlayerBlob reads back with BitConverter.ToInt16.
        short nameAndLengthLength = (short)nameAndLengthBytes.Length;
        byte[] nameAndLengthLengthBytes = System.BitConverter.GetBytes(nameAndLengthLength);
        uploadBytes.AddRange(nameAndLengthLengthBytes);
        uploadBytes.AddRange(nameAndLengthBytes);
        uploadBytes.AddRange(textureBytes);
        byte[] uploadByteArray = uploadBytes.ToArray();

        Dont_Destroy_Creator.instance.StartCoroutine(BlobService.blobService.PutBlobBytes(PutBlobBytesCompleted, uploadByteArray, BlobService.container, id));
    }

    // Download player's name and avatar from cloud
    private IEnumerator DownloadPlayerBlob() {
        string url = URL_BLOB_CONTAINER + id;
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null) {
            yield break;
        }

        byte[] downloadedBytes = www.bytes;
        if (downloadedBytes == null || downloadedBytes.Length < 2) {
            yield break;
        }

        // Load Name and Texture's size length
        byte[] nameLengthAndTextureLengthBytes = new byte[] {
            downloadedBytes[0], downloadedBytes[1]
        };

        short toInt = BitConverter.ToInt16(nameLengthAndTextureLengthBytes, 0);
        if (toInt < 0 || toInt > downloadedBytes.Length - 2) {
            yield break;
        }
        byte[] nameAndLengthBytes = new byte[toInt];
        Array.Copy(downloadedBytes, 2, nameAndLengthBytes, 0, toInt);

        string nameAndLength = System.Text.Encoding.UTF8.GetString(nameAndLengthBytes);
        string[] split = MyUtils.SplitString(nameAndLength, "|");
        if (split == null || split.Length < 3) {
            yield break;
        }

        int textureBytesLength;
        if (!int.TryParse(split[2], out textureBytesLength) || textureBytesLength < 0 || textureBytesLength > downloadedBytes.Length - 2 - nameAndLengthBytes.Length) {
            yield break;
        }
        
        id = split[0];
        name = split[1];
        byte[] textureBytes = new byte[textureBytesLength];
        Array.Copy(downloadedBytes, 2 + nameAndLengthBytes.Length, textureBytes, 0, textureBytesLength);

        avatar = Workshop.LoadTexture(textureBytes);

        if (OnGetAvatar != null) OnGetAvatar(avatar);
        if (OnGetName != null) OnGetName(name);
        OnGetAvatar = null;
        OnGetName = null;

        alreadyDownloadingBlob = false;
    }

    private void PutBlobBytesCompleted(RestResponse response) {
        if (response.IsError) {
            Window_DebugMessages.AddMessage(response.ErrorMessage + " Error putting Blob:" + response.Content);
            return;
        }
        Window_DebugMessages.AddMessage("Put Blob:" + response.Content);
    }

}
