/*
 * Manages Steam Workshop content for the game: it loads pack folders under WORKSHOP_LOC into two
 * shared static lists, mirrors subscribed Workshop items into local "_"-prefixed folders, and
 * uploads local packs as new Workshop items. LoadAll scans every folder's .ini files and builds
 * Workshop_Knight or Workshop_IndividualSprite objects. With checkWorkshop set, it then calls
 * Workshop_Downloaded_Check, which copies installed subscriptions, deletes folders of items no
 * longer installed, and calls LoadAll(false). Steam callbacks registered in the first LoadAll
 * drive later updates, so LoadAll must run before any upload or subscription. Helpers also load
 * textures with transparent-edge correction and build new objects and packs on disk.
 */
using System.Collections.Generic;
using UnityEngine;

using Steamworks;
using System.IO;
using System.Timers;
using System.Linq;

using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using System.Text;


public static class Workshop {


	//######################################################

	//Download stuffs

	public static string WORKSHOP_LOC = Application.dataPath + "/Workshop/";

	/// <summary>
	/// Passed as the app id to both CreateItem and StartItemUpdate, so the upload path creates and
	/// edits items under this one id.
	/// </summary>
	private const uint STEAM_APP_ID = 0u;

	private static UGCQueryHandle_t m_UGCQueryHandle;
	/// <summary>
	/// Holds the last item id reported by any of several callbacks (create, subscribe, unsubscribe)
	/// or by Download_Test, so its value depends on which one fired last.
	/// </summary>
	private static PublishedFileId_t m_PublishedFileId;
	/// <summary>
	/// Handle from StartItemUpdate in OnCreateItemResult; every SetItem* call and SubmitItemUpdate
	/// there must use this same handle.
	/// </summary>
	private static UGCUpdateHandle_t m_UGCUpdateHandle;
    
	/// <summary>
	/// Steam callbacks fire for events this code did not request, such as an install finishing or a
	/// subscription made elsewhere; they stay registered as long as these fields hold them.
	/// </summary>
	private static Callback < ItemInstalled_t > m_ItemInstalled;
	private static Callback < RemoteStoragePublishedFileSubscribed_t > m_RemoteStoragePublishedFileSubscribed;
    
	/// <summary>
	/// Call results are bound to one API call handle through Set; each field is reused for every
	/// call of its kind.
	/// </summary>
	private static CallResult < SteamUGCQueryCompleted_t > OnSteamUGCQueryCompletedCallResult;
	private static CallResult < SteamUGCRequestUGCDetailsResult_t > OnSteamUGCRequestUGCDetailsResultCallResult;
	private static CallResult < CreateItemResult_t > OnCreateItemResultCallResult;
	private static CallResult < SubmitItemUpdateResult_t > OnSubmitItemUpdateResultCallResult;
	private static CallResult < RemoteStorageSubscribePublishedFileResult_t > OnRemoteStorageSubscribePublishedFileResultCallResult;
	private static CallResult < RemoteStorageUnsubscribePublishedFileResult_t > OnRemoteStorageUnsubscribePublishedFileResultCallResult;


	/// <summary>
	/// Optional external hook run by OnRemoteStoragePublishedFileSubscribed only when the newly
	/// subscribed item is already installed.
	/// </summary>
	public static Workshop.DelVoid_PublishedFileId_t OnRemoteStoragePublishedFileSubscribedFunc;

    


	/// <summary>
	/// Returns the file text, or the literal "-1" when reading throws for any reason, so callers
	/// cannot tell a failed read from a file that contains "-1".
	/// </summary>
	public static string ReadFile(string file)
	{
		string text = "-1";
		try {
			text = File.ReadAllText(file);
		} catch {
			Debug.Log("Could not read file: " + file);
		}
		
		return text;
	}
	public static string GetMD5_File(string file)
	{
		// A missing file is hashed as the string "-1", because ReadFile returns that sentinel
		// instead of throwing.
		return GetMD5(ReadFile(file));
	}
	public static string GetMD5(string save){

		string val = "-1";
		// Text is encoded as ASCII, so any non-ASCII character becomes '?' before hashing; two
		// strings that differ only in such characters get the same hash.
		using (MD5 md5Hash = MD5.Create())
		{
			// BitConverter gives "AB-CD-..."; removing dashes and lowering gives the usual
			// 32-character lowercase hex digest.
			val = BitConverter.ToString( md5Hash.ComputeHash(Encoding.ASCII.GetBytes(save)) ).Replace("-", string.Empty).ToLower();
		}
		return val;
	}

	//######################################################

	public static Texture2D LoadTexture(string path)
	{
		// The path is relative to WORKSHOP_LOC; ReadAllBytes throws if the file is missing.
		var rawData = File.ReadAllBytes(WORKSHOP_LOC + path);
		// The 2x2 size is only a placeholder, because LoadImage resizes the texture to the decoded
		// image's dimensions.
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(rawData);
		FixTransparency(texture);
		return texture;
		
	}
    public static Texture2D LoadTexture(byte[] byteArr) {
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(byteArr);
		FixTransparency(texture);
		return texture;
    }

	/// <summary>
	/// Gives every fully transparent pixel the RGB of an opaque neighbour, so filtering that blends
	/// it with visible pixels picks up a matching colour. Alpha is never changed, and the result is
	/// written back with Apply.
	/// </summary>
	public static void FixTransparency(Texture2D texture){
		
		Color32[] pixels = texture.GetPixels32();
		int sizeX = texture.width;
		int sizeY = texture.height;
		for(int y=0;y<sizeY;y++)
			for(int x=0;x<sizeX;x++){
				// Pixels are stored row by row, so in a 4-wide texture the pixel at x=1, y=2 is at
				// index 2*4+1 = 9.
				int pixelIndex = y * sizeX + x;
				Color32 pixel = pixels[pixelIndex];
				if(pixel.a == 0){
					// Black is the fallback when no direct neighbour is opaque.
					pixel.r = 0;
					pixel.g = 0;
					pixel.b = 0;
					// Neighbours are tried in a fixed order: left, right, previous row, next row.
					// The first opaque one wins. Neighbours already rewritten in this pass still
					// have alpha 0, so TryAdjacent skips them, and the result depends only on the
					// original opaque pixels.
					bool hasSet = false;
					if(!hasSet && x > 0){
						hasSet = TryAdjacent(ref pixel, pixels[pixelIndex-1]);
					}
					if(!hasSet && x < sizeX-1){
						hasSet = TryAdjacent(ref pixel, pixels[pixelIndex+1]);
					}
					if(!hasSet && y > 0){
						hasSet = TryAdjacent(ref pixel, pixels[pixelIndex-sizeX]);
					}
					if(!hasSet && y < sizeY-1){
						hasSet = TryAdjacent(ref pixel, pixels[pixelIndex+sizeX]);
					}
					pixels[pixelIndex] = pixel;
				}
			}
		// SetPixels32 followed by Apply uploads the edited pixels; without Apply the GPU copy
		// keeps the old colours.
		texture.SetPixels32(pixels);
		texture.Apply();
	}
	private static bool TryAdjacent(ref Color32 pixel, Color32 adjacent){
		// A transparent neighbour is rejected, so its colour never spreads.
		if(adjacent.a == 0){
			return false;
		}
		pixel.r = adjacent.r;
		pixel.g = adjacent.g;
		pixel.b = adjacent.b;
		return true;
	}

	//######################################################

	public static List<string> GetUserPacks(){

		// Only top-level folders count. Names starting with '_' are copies of subscribed items
		// made by Workshop_Downloaded_Check, so the filter leaves only packs created locally.
		string packFolder = WORKSHOP_LOC + "";
		DirectoryInfo di = new DirectoryInfo(packFolder);
		DirectoryInfo[] folders = di.GetDirectories();
		
		List <string> packNames = new List<string>();
		for(int i = 0; i < folders.Length; i++){
			if(folders[i].Name[0] != '_'){
				packNames.Add(folders[i].Name);
			}
		}
		return packNames;
    }

	/// <summary>
	/// Shared lists filled by LoadAll and pruned by ClearDuplicates and DeleteIfAlreadyLoaded; all
	/// lookups and pack listings read them.
	/// </summary>
	public static List <Workshop_Knight> workshopKnights = new List <Workshop_Knight> ();
    public static List <Workshop_IndividualSprite> workshopIndividualSprites = new List <Workshop_IndividualSprite> ();
    /// <summary>
    /// When true, a subscribe notification for an already installed item triggers a full download
    /// check through TestItemInstalled.
    /// </summary>
    public static bool b_TestItemInstalledOnSubscribed = true;

    //######################################################

    public static void LoadAll(bool checkWorkshop = true){

		// Creates the root on first run, so the directory scan below does not throw.
		if (!Directory.Exists(WORKSHOP_LOC)) {
			Directory.CreateDirectory(WORKSHOP_LOC);
		}
		
		string packFolder = WORKSHOP_LOC + "";
		DirectoryInfo di = new DirectoryInfo(packFolder);
		DirectoryInfo[] localFolders = di.GetDirectories();

		// Subscribed "_" folders go first and local folders after them, so a subscribed copy is
		// loaded and kept before any local duplicate that ClearDuplicates would later drop.
		List <DirectoryInfo> dis = new List<DirectoryInfo>();
		for(int i = 0; i < localFolders.Length; i++){
			if(localFolders[i].Name[0] == '_'){
				dis.Add(localFolders[i]);
			}
		}
		for(int i = 0; i < localFolders.Length; i++){
			if(localFolders[i].Name[0] != '_'){
				dis.Add(localFolders[i]);
			}
		}
		
		for(int i = 0; i < dis.Count; i++){
			if(Directory.Exists(WORKSHOP_LOC + dis[i].Name)){
				
				var info = new System.IO.DirectoryInfo(dis[i].FullName);
				var fileInfo = info.GetFiles("*.ini");
				
				for(int j = 0; j < fileInfo.Length; j++){

					// Each .ini is read line by line as key=value pairs; only the "Type" key
					// decides what gets built, and other lines are left to the constructed
					// objects.
					string [] lines = System.IO.File.ReadAllLines(WORKSHOP_LOC + "/" + dis[i].Name + "/" + fileInfo[j].Name);
					
					foreach(string line in lines){
						string [] sectors = line.Split(new string [] {"="}, System.StringSplitOptions.None);
						
						string parent = dis[i].Name;
						// Strips the four characters of ".ini", so "sword.ini" gives the child
						// name "sword".
						string child = fileInfo[j].Name.Substring(0, fileInfo[j].Name.Length-4);
						
						switch(sectors[0])
						{
							case "Type":
								switch(sectors[1]){
									default: { Debug.Log("Unknown Workshop type: " + sectors[1]); } break;
									case "Knight":
										{
											// LoadAll runs repeatedly, once directly and again
											// from Workshop_Downloaded_Check, so this check stops
											// the same folder and file pair from being added
											// twice.
											if(IsAlreadyLoaded(parent, child)){
												break;
											}
											
											Debug.Log("Loading Workshop Knight: " + parent + "; " + fileInfo[j].Name);
											
											// A constructor that throws is swallowed, so a broken
											// item is skipped without stopping the rest of the
											// scan.
											try {
                                                Workshop_Knight workshopKnight = new Workshop_Knight(dis[i].Name, fileInfo[j].Name.Substring(0, fileInfo[j].Name.Length-4));
												workshopKnights.Add(workshopKnight);
											} catch { }
										}break;
									// All four equipment types share one class; the type itself is
									// read by Workshop_IndividualSprite from the same .ini.
									case "Weapon": case "Secondary": case "Helmet": case "Armor":
										{
											
											if(IsAlreadyLoaded(parent, child)){
												break;
											}
											
											if(sectors[1] == "Helmet")
												Debug.Log("Loading Workshop " + sectors[1] + ": " + parent + "; " + fileInfo[j].Name);
											
											try {
                                                Workshop_IndividualSprite workshopIndividualSprite = new Workshop_IndividualSprite(dis[i].Name, fileInfo[j].Name.Substring(0, fileInfo[j].Name.Length-4));
												workshopIndividualSprites.Add(workshopIndividualSprite);
											} catch { }
										}break;
								}break;
						}
					}
				}
			}
		}
		
		// Deduplicates by content across different folders; the check above only catches the same
		// folder and file name.
		ClearDuplicates();
		
		// Callbacks and call results are created on the first call only and kept afterwards.
		if(m_ItemInstalled == null){
		m_ItemInstalled = Callback < ItemInstalled_t >.Create(OnItemInstalled);
		m_RemoteStoragePublishedFileSubscribed = Callback < RemoteStoragePublishedFileSubscribed_t >.Create(OnRemoteStoragePublishedFileSubscribed);
		
		OnSteamUGCQueryCompletedCallResult = CallResult < SteamUGCQueryCompleted_t >.Create(OnSteamUGCQueryCompleted);
		OnSteamUGCRequestUGCDetailsResultCallResult = CallResult < SteamUGCRequestUGCDetailsResult_t >.Create(OnSteamUGCRequestUGCDetailsResult);
		OnCreateItemResultCallResult = CallResult < CreateItemResult_t >.Create(OnCreateItemResult);
		OnSubmitItemUpdateResultCallResult = CallResult < SubmitItemUpdateResult_t >.Create(OnSubmitItemUpdateResult);
		OnRemoteStorageSubscribePublishedFileResultCallResult = CallResult < RemoteStorageSubscribePublishedFileResult_t >.Create(OnRemoteStorageSubscribePublishedFileResult);
		OnRemoteStorageUnsubscribePublishedFileResultCallResult = CallResult < RemoteStorageUnsubscribePublishedFileResult_t >.Create(OnRemoteStorageUnsubscribePublishedFileResult);
		}
		
		// LoadAll(false) is called from inside the check itself, which stops it from recursing
		// forever.
		if(checkWorkshop) 
			Workshop_Downloaded_Check();
		
		// These refreshes run after each load; with checkWorkshop true they run twice, once from
		// the nested LoadAll(false) and once here.
		GameSettings.RecheckWorkshop();
        WorkshopScene.Refresh();
        NewGameSettings.Refresh();

    }
    /// <summary>
    /// Compares every pair with Equals_Deep and keeps the earlier entry of each matching pair,
    /// which given LoadAll's order favours "_" folders.
    /// </summary>
    private static void ClearDuplicates() {
        for (int i = 0; i < workshopKnights.Count; i++) {
            Workshop_Knight knight = workshopKnights[i];
            for (int j = i + 1; j < workshopKnights.Count; j++) {
                Workshop_Knight objectToCompare = workshopKnights[j];
                if (knight.Equals_Deep(objectToCompare)) {
                    Debug.Log("Workshop - Found Duplicate: " + objectToCompare.GetWorkshopName());
                    // Decrementing j after RemoveAt makes the loop re-examine the item that
                    // shifted into slot j.
                    workshopKnights.RemoveAt(j);
                    j--;
                }
            }
        }
        for (int i = 0; i < workshopIndividualSprites.Count; i++) {
            Workshop_IndividualSprite knight = workshopIndividualSprites[i];
            for (int j = i + 1; j < workshopIndividualSprites.Count; j++) {
                Workshop_IndividualSprite objectToCompare = workshopIndividualSprites[j];
                if (knight.Equals_Deep(objectToCompare)) {
                    Debug.Log("Workshop - Found Duplicate: " + objectToCompare.GetWorkshopName());
                    workshopIndividualSprites.RemoveAt(j);
                    j--;
                }
            }
        }
    }
	/// <summary>
	/// Collects the distinct recognised Type values across the folder's .ini files, in first-seen
	/// order; unknown types add no tag.
	/// </summary>
	public static string [] GetTags(string folder){
		List <string> tags = new List <string>();

		// The folder is relative to WORKSHOP_LOC; the files are then re-addressed by the
		// directory's last name segment.
		var info = new System.IO.DirectoryInfo(WORKSHOP_LOC + folder);
		var fileInfo = info.GetFiles("*.ini");
		
		for(int i = 0; i < fileInfo.Length; i++){
			string [] lines = System.IO.File.ReadAllLines(WORKSHOP_LOC + "/" + info.Name + "/" + fileInfo[i].Name);
			foreach(string line in lines){
				string [] sectors = line.Split(new string [] {"="}, System.StringSplitOptions.None);
				switch(sectors[0])
				{
				case "Type":
					switch(sectors[1])
					{
					case "Knight": case "Weapon": case "Helmet": case "Secondary": case "Armor":
						{
							if(tags.IndexOf(sectors[1]) == -1)
								tags.Add(sectors[1]);
						}break;
					}break;
					
				}
			}
		}
		
		return tags.ToArray();
	}
	
	/// <summary>
	/// Builds one "Type: Name" line per .ini file. For example, "sword.ini" containing Type=Helmet
	/// and Name=Big Hat gives "Helmet: Big Hat\n".
	/// </summary>
	public static string GetDescription(string folder)
	{
		string description = string.Empty;

		var info = new System.IO.DirectoryInfo(WORKSHOP_LOC + folder);
		var fileInfo = info.GetFiles("*.ini");
		
		for(int i = 0; i < fileInfo.Length; i++){
			string [] lines = System.IO.File.ReadAllLines(WORKSHOP_LOC + "/" + info.Name + "/" + fileInfo[i].Name);
			
			// These defaults apply when a file lacks a recognised Type line or a Name line; later
			// lines override earlier ones.
			string type = "Weapon";
			string name = fileInfo[i].Name.Substring(0, fileInfo[i].Name.Length-4);
			
			
			foreach(string line in lines){
				string [] sectors = line.Split(new string [] {"="}, System.StringSplitOptions.None);
				switch(sectors[0])
				{
				case "Type":
					switch(sectors[1])
					{
					case "Knight": case "Weapon": case "Helmet": case "Secondary": case "Armor":
						{type = sectors[1];}break;
						
					} break;
				case "Name": {name = sectors[1];} break;
				}
				
			}
			
			description = description + type + ": " + name + "\n";
		}
		return description;
	}
	
	

	/// <summary>
	/// Mirrors every installed subscription into WORKSHOP_LOC/"_"+id, then treats any other "_"
	/// folder as unsubscribed and deletes it along with its loaded items. It finally reloads
	/// without re-checking.
	/// </summary>
	private static void Workshop_Downloaded_Check () {
		
		// The count is read first and used to size the array, so GetSubscribedItems fills it in
		// one call.
		int nSubscribedItems = (int) SteamUGC.GetNumSubscribedItems();
		PublishedFileId_t[] PublishedFileID = new PublishedFileId_t[nSubscribedItems];
		
		SteamUGC.GetSubscribedItems(PublishedFileID, (uint) PublishedFileID.Length );
		
		List <string> loadedFolders = new List<string>();

		for(int i = 0; i < PublishedFileID.Length; i++)
		{
			
			ulong SizeOnDisk;
			string Folder;
			uint Timestamp;
			// Only installed items are copied; a subscription still downloading gets no folder on
			// this pass and is picked up when ItemInstalled or the polling in TestItemInstalled
			// runs the check again.
			bool isInstalled = SteamUGC.GetItemInstallInfo(PublishedFileID[i], out SizeOnDisk, out Folder, 1024, out Timestamp);
			
			if(isInstalled)
			{
				// The folder name is "_" followed by the item's numeric id, the same form
				// OnCreateItemResult and Is_Downloaded use.
				if(CopyDirectory(Folder, "_" + PublishedFileID[i])){
					loadedFolders.Add("_" + PublishedFileID[i]);
				}
			}
			
		}
		string packFolder = WORKSHOP_LOC + "";
		DirectoryInfo di = new DirectoryInfo(packFolder);
		DirectoryInfo[] folders = di.GetDirectories();
		
		for(int i = 0; i < folders.Length; i++){
			// A "_" folder survives only if it was refreshed above; any other, including one whose
			// item is subscribed but not yet installed, is removed.
			if(loadedFolders.IndexOf(folders[i].Name) == -1 && folders[i].Name[0] == '_'){
				
				var fileInfo = folders[i].GetFiles("*.ini");
				string files = string.Empty;
				foreach(FileInfo fi in fileInfo){
					files = files + fi.Name + "; ";
					// The loaded objects must be dropped before the folder is deleted, so the
					// lists never point at files that no longer exist.
					DeleteIfAlreadyLoaded(folders[i].Name, fi.Name.Substring(0, fi.Name.Length-4));
				}
				Debug.Log("Workshop Unsubscribed: " + folders[i].Name + "; " + files);
				
				folders[i].Delete(true);
				
			
			}
		}
		// Reloads without re-checking, so newly copied folders are scanned without starting this
		// method again.
		LoadAll(false);
	}

	public static void Upload_Test()
	{
		Debug.Log("######## UPLOAD TEST");
	}
	
	
	
	/// <summary>
	/// Looks only at the first subscribed item, logs its install info, and asks Steam to download
	/// it when it is not installed.
	/// </summary>
	private static void Download_Test () { 
		
		PublishedFileId_t[] PublishedFileID = new PublishedFileId_t[1];
		uint ret = SteamUGC.GetSubscribedItems(PublishedFileID, (uint) PublishedFileID.Length);
		
		
		m_PublishedFileId = PublishedFileID[0];
		Debug.Log( "SteamUGC.GetSubscribedItems(" + PublishedFileID + ", (uint)PublishedFileID.Length) : " + ret + " -- " + PublishedFileID[0] );
		
		ulong SizeOnDisk;
		string Folder;
		uint Timestamp;
		bool isInstalled = SteamUGC.GetItemInstallInfo(m_PublishedFileId, out SizeOnDisk, out Folder, 1024, out Timestamp);
		
		Debug.Log ("GetItemInstallInfo(m_PublishedFileId, out SizeOnDisk, out Folder, 1024) : " + isInstalled + " -- " + SizeOnDisk + " -- " + Folder + " -- " + Timestamp);

		
		if (!isInstalled) {
			SteamUGC.DownloadItem (m_PublishedFileId, true);
		}
	}
	
	//Called when query is complete
	public static void OnSteamUGCQueryCompleted(SteamUGCQueryCompleted_t pCallback, bool bIOFailure)
	{
		// Logs the query result only; nothing else reacts to it.
		Debug.Log( "[" + SteamUGCQueryCompleted_t.k_iCallback + " - SteamUGCQueryCompleted_t] - " + pCallback.m_handle + " -- " + pCallback.m_eResult + " -- " + pCallback.m_unNumResultsReturned + " -- " + pCallback.m_unTotalMatchingResults + " -- " + pCallback.m_bCachedData );
	}
	
	//Called with info about found items
	public static void OnSteamUGCRequestUGCDetailsResult(SteamUGCRequestUGCDetailsResult_t pCallback, bool bIOFailure)
	{
		Debug.Log( "[" + SteamUGCRequestUGCDetailsResult_t.k_iCallback + " - SteamUGCRequestUGCDetailsResult_t] - " + pCallback.m_details + " -- " + pCallback.m_bCachedData );

		Debug.Log( pCallback.m_details.m_nPublishedFileId + " -- " +  
		        pCallback.m_details.m_eResult + " -- " +  
		        pCallback.m_details.m_eFileType + " -- " +  
		        pCallback.m_details.m_nCreatorAppID + " -- " +  
		        pCallback.m_details.m_nConsumerAppID + " -- " +  
		        pCallback.m_details.m_rgchTitle + " -- " +  
		        pCallback.m_details.m_rgchDescription + " -- " +  
		        pCallback.m_details.m_ulSteamIDOwner + " -- " +  
		        pCallback.m_details.m_rtimeCreated + " -- " +  
		        pCallback.m_details.m_rtimeUpdated + " -- " +  
		        pCallback.m_details.m_rtimeAddedToUserList + " -- " +  
		        pCallback.m_details.m_eVisibility + " -- " +  
		        pCallback.m_details.m_bBanned + " -- " +  
		        pCallback.m_details.m_bAcceptedForUse + " -- " +  
		        pCallback.m_details.m_bTagsTruncated + " -- " +  
		        pCallback.m_details.m_rgchTags + " -- " +  
		        pCallback.m_details.m_hFile + " -- " +  
		        pCallback.m_details.m_hPreviewFile + " -- " +  
		        pCallback.m_details.m_pchFileName + " -- " +  
		        pCallback.m_details.m_nFileSize + " -- " +  
		        pCallback.m_details.m_nPreviewFileSize + " -- " +  
		        pCallback.m_details.m_rgchURL + " -- " +  
		        pCallback.m_details.m_unVotesUp + " -- " + 
		        pCallback.m_details.m_unVotesDown + " -- " +  
		        pCallback.m_details.m_flScore + " -- " 
		        + pCallback.m_details.m_unNumChildren
		        );
	}
	
	//Called when a file was created for item in Steam Cloud
	public static void OnCreateItemResult(CreateItemResult_t pCallback, bool bIOFailure)
	{
		// Creation only reserves an item id; the pack's content, title and tags are attached
		// afterwards through an update handle.
		Debug.Log( "[" + CreateItemResult_t.k_iCallback + " - CreateItemResult_t] - " + pCallback.m_eResult + " -- " + pCallback.m_nPublishedFileId + " -- " + pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement );
		
		
		m_PublishedFileId = pCallback.m_nPublishedFileId;

		// The legal-agreement flag is checked before the result code, so it ends the upload even
		// if the result would otherwise proceed.
		if(pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement)
		{
			TryUploadFailure("User needs to accept Workshop Legal Agreement");
			return;

		}

		switch(pCallback.m_eResult)
		{
		// Every result other than the three listed below, including success, takes this path.
		default:
			
			m_UGCUpdateHandle = SteamUGC.StartItemUpdate( (AppId_t)STEAM_APP_ID, m_PublishedFileId);
			
			// The upload works from a copy in "_"+id, the same folder a subscribed download uses,
			// so the uploader ends up with the layout Workshop_Downloaded_Check expects.
			Directory.CreateDirectory(WORKSHOP_LOC + "_" + m_PublishedFileId);
			workshopPackUploadId = m_PublishedFileId;
			
			var info = new System.IO.DirectoryInfo(WORKSHOP_LOC + workshopPackFolder);
			var fileInfo = info.GetFiles();
			foreach(FileInfo fi in fileInfo) {
				// preview.jpg is left out of the content because it is sent separately as the item
				// preview; Unity .meta files are excluded too.
				if(fi.Name!="preview.jpg" && fi.Extension!=".meta") {
					fi.CopyTo(WORKSHOP_LOC + "_" + m_PublishedFileId + "/" + fi.Name, true);
				}
			}

			
			SteamUGC.SetItemTitle(m_UGCUpdateHandle, workshopPackName);
			// Description and tags are read from the copied folder, so they must be computed after
			// the copy loop above.
			SteamUGC.SetItemDescription(m_UGCUpdateHandle, GetDescription("_" + m_PublishedFileId));
			SteamUGC.SetItemVisibility(m_UGCUpdateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
			SteamUGC.SetItemTags(m_UGCUpdateHandle, GetTags("_" + m_PublishedFileId) );
			
			SteamUGC.SetItemContent(m_UGCUpdateHandle, WORKSHOP_LOC +"_" + m_PublishedFileId);
			
			
			// Falls back to defaultPreview.jpg in the root, which MakeSureDefaultPreviewExists
			// creates.
			if(new FileInfo(WORKSHOP_LOC + workshopPackFolder + "/preview.jpg").Exists)
				SteamUGC.SetItemPreview(m_UGCUpdateHandle, WORKSHOP_LOC + workshopPackFolder + "/preview.jpg");
			else
				SteamUGC.SetItemPreview(m_UGCUpdateHandle, WORKSHOP_LOC + "defaultPreview.jpg");
				
			Debug.Log("Beginning upload...");
			// Submission is asynchronous; success or failure reaches the caller through
			// OnSubmitItemUpdateResult.
			SteamAPICall_t submit_handle = SteamUGC.SubmitItemUpdate(m_UGCUpdateHandle, "Upload");
			OnSubmitItemUpdateResultCallResult.Set(submit_handle);

			Debug.Log("Subscribing to " + m_PublishedFileId);
			// Subscribing to the new item lets the ItemInstalled and subscribed callbacks route it
			// through the same download check as any other subscription.
			SteamAPICall_t subscribe_handle = SteamUGC.SubscribeItem(m_PublishedFileId);
			OnRemoteStorageSubscribePublishedFileResultCallResult.Set(subscribe_handle);
					
		break;
		case EResult.k_EResultInsufficientPrivilege:
			
			TryUploadFailure ("The user creating the item is currently banned in the community. ");
				
		break;
		case EResult.k_EResultTimeout:
			
			TryUploadFailure ("The operation took longer than expected, try again");
				
		break;
		case EResult.k_EResultNotLoggedOn:
			
			TryUploadFailure ("This user is not currently logged into Steam.");
				
		break;
		
		}


	}
	
	//Called when an item was updated in Steam Cloud
	public static void OnSubmitItemUpdateResult(SubmitItemUpdateResult_t pCallback, bool bIOFailure)
	{
		Debug.Log( "[" + SubmitItemUpdateResult_t.k_iCallback + " - SubmitItemUpdateResult_t] - " + pCallback.m_eResult + " -- " + pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement );
		// Success needs both no IO failure and a k_EResultOK result; anything else reports failure
		// with the result code.
		if(!bIOFailure && pCallback.m_eResult == EResult.k_EResultOK)
		{
			TryUploadSuccess(workshopPackUploadId.ToString());
		}else{
			TryUploadFailure("Upload failure " + pCallback.m_eResult);
		}
	}
	
	
	//Called after item has been installed - only called for SubscribeItem() action, not creation of item
	public static void OnItemInstalled(ItemInstalled_t pCallback)
	{
		// Runs when Steam finishes installing a subscribed item.
		Debug.Log( "[" + ItemInstalled_t.k_iCallback + " - ItemInstalled_t] - " + pCallback.m_unAppID + " -- " + pCallback.m_nPublishedFileId );
		TestItemInstalled(pCallback.m_nPublishedFileId);
	}

	/// <summary>
	/// Returns the GetItemInstallInfo result alone; size, folder and timestamp are discarded.
	/// </summary>
	public static bool IsItemInstalled(PublishedFileId_t m_nPublishedFileId)
	{
		ulong SizeOnDisk; 
		string Folder; 
		uint Timestamp;
		bool isInstalled = SteamUGC.GetItemInstallInfo(m_nPublishedFileId, out SizeOnDisk, out Folder, 1024, out Timestamp);
		
		if(isInstalled){
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Polls the install state: once the item is installed it runs the full download check,
	/// otherwise it schedules itself again.
	/// </summary>
	private static void TestItemInstalled(PublishedFileId_t m_nPublishedFileId)
	{
		ulong SizeOnDisk; 
		string Folder; 
		uint Timestamp;
		bool isInstalled = SteamUGC.GetItemInstallInfo(m_nPublishedFileId, out SizeOnDisk, out Folder, 1024, out Timestamp);
		
		if(isInstalled){
			
			Workshop_Downloaded_Check();
			return;
		}
		
		// Re-arms through FunctionTimer.NewTimer with 0.5f, repeating until the item reports
		// installed; there is no retry limit.
		FunctionTimer.NewTimer(delegate{ TestItemInstalled(m_nPublishedFileId); }, 0.5f);
	}
	
	
	//Used to tell when an item has been subscribed or unsubscribed from this user account
	private static void OnRemoteStoragePublishedFileSubscribed(RemoteStoragePublishedFileSubscribed_t pCallback)
	{
		Debug.Log( "[" + RemoteStoragePublishedFileSubscribed_t.k_iCallback + " - RemoteStoragePublishedFileSubscribed_t] - " + pCallback.m_nAppID + " -- " + pCallback.m_nPublishedFileId );
		
		ulong SizeOnDisk; 
		string Folder; 
		uint Timestamp;
		// An installed item is handled at once; otherwise a download is requested, and
		// ItemInstalled continues the flow when it finishes.
		bool isInstalled = SteamUGC.GetItemInstallInfo(pCallback.m_nPublishedFileId, out SizeOnDisk, out Folder, 1024, out Timestamp);
        
        if (isInstalled){
			
			if(b_TestItemInstalledOnSubscribed){
				TestItemInstalled(pCallback.m_nPublishedFileId);
			}
			
			if(OnRemoteStoragePublishedFileSubscribedFunc != null){
				OnRemoteStoragePublishedFileSubscribedFunc(pCallback.m_nPublishedFileId);
			}
			
			return;
		}

		// The true argument requests high-priority download.
		SteamUGC.DownloadItem(pCallback.m_nPublishedFileId, true);
	}
	
	//Called when a file was shared for this user account
	public static void OnRemoteStorageSubscribePublishedFileResult(RemoteStorageSubscribePublishedFileResult_t pCallback, bool bIOFailure)
	{
		Debug.Log( "[" + RemoteStorageSubscribePublishedFileResult_t.k_iCallback + " - RemoteStorageSubscribePublishedFileResult] - " + pCallback.m_eResult + " -- " + pCallback.m_nPublishedFileId );
		// Only records the id; the actual copy happens when the item is installed.
		m_PublishedFileId = pCallback.m_nPublishedFileId;
	}
	
	//Called when a file was unshared from this user account
	public static void OnRemoteStorageUnsubscribePublishedFileResult(RemoteStorageUnsubscribePublishedFileResult_t pCallback, bool bIOFailure)
	{
		Debug.Log( "[" + RemoteStorageUnsubscribePublishedFileResult_t.k_iCallback + " - RemoteStorageUnsubscribePublishedFileResult] - " + pCallback.m_eResult + " -- " + pCallback.m_nPublishedFileId );
		m_PublishedFileId = pCallback.m_nPublishedFileId;
	}
	

	
	//Copying directory contents
	private static bool  CopyDirectory(string Folder, string newName){
		
		// Copies only the source's top-level files, not subfolders, into WORKSHOP_LOC/newName.
		// Returns false only when the source folder is missing.
		DirectoryInfo dirInfo = new DirectoryInfo(Folder);
		if (!dirInfo.Exists)
		{
			Debug.Log("Source directory does not exist or could not be found: " + Folder);
			return false;
		}
		if(!Directory.Exists(WORKSHOP_LOC + newName))
		{
			Directory.CreateDirectory(WORKSHOP_LOC + newName);
		}
		// Files already in the target that are absent from the source are left in place.
		FileInfo[] files = dirInfo.GetFiles();
		foreach (FileInfo file in files)
		{
			FileInfo file2 = new FileInfo(WORKSHOP_LOC + newName + "/" + file.Name);
			if(file2.Exists){
				// Byte-identical files are skipped, so unchanged items keep their existing copies
				// on each check.
				if(FileEquals(file.FullName, file2.FullName)){
					continue;
				}else{
					file.CopyTo(WORKSHOP_LOC + newName + "/" + file.Name, true);
				}
			}else{
				file.CopyTo(WORKSHOP_LOC + newName + "/" + file.Name, true);
			}
		}
		return true;
	}
	/// <summary>
	/// Reads both files fully into memory and compares lengths first, then bytes.
	/// </summary>
	public static bool FileEquals(string path1, string path2)
	{
		byte[] file1 = File.ReadAllBytes(path1);
		byte[] file2 = File.ReadAllBytes(path2);
		
		if(file1.Length == file2.Length)
		{
			for(int i=0; i<file1.Length; i++)
			{
				if(file1[i] != file2[i])
				{
					return false;
				}
			}
			return true;
		}
		else
		{
			return false;
		}
	}
	private static void CopyFile(string sourcePath, string targetPath, string newFileNameNoExt = "")
	{
		
		FileInfo fileInfo = new FileInfo(sourcePath);

		// Strips the last four characters, which assumes a dot plus a three-letter extension.
		if(newFileNameNoExt==string.Empty){
			newFileNameNoExt = fileInfo.Name.Substring(0, fileInfo.Name.Length-4);
		}

		fileInfo.CopyTo(targetPath + "/" + newFileNameNoExt + fileInfo.Extension, true);
	} 
	/// <summary>
	/// Copies under a free name by adding a counter before the extension: if "a.png" exists, it
	/// tries "a2.png", then "a3.png", and so on. The candidates are built from the source file's
	/// name, not from newFileName. Returns the chosen name minus its last four characters.
	/// </summary>
	private static string CopyFile_DontOverwrite(string sourcePath, string targetPath, string newFileName = "") {
		FileInfo fileInfo = new FileInfo(sourcePath);
		if (newFileName == string.Empty) {
			newFileName = fileInfo.Name;
		}

		int j = 2;
		while (new FileInfo(targetPath + "/" + newFileName).Exists) {
			newFileName = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4) + (j++) + fileInfo.Extension;
		}
		fileInfo.CopyTo(targetPath + "/" + newFileName, true);

		return newFileName.Substring(0, newFileName.Length - 4);
	}
	
	
	//######################################################
	
	public static bool Is_Downloaded(string workshopId){
		// Returns true only when the local "_"+id folder exists. Otherwise it returns false, first
		// subscribing when the id is not yet subscribed.
		if(!new DirectoryInfo(WORKSHOP_LOC + "_" + workshopId).Exists){
			int nSubscribedItems = (int) SteamUGC.GetNumSubscribedItems();
			PublishedFileId_t[] PublishedFileID = new PublishedFileId_t[nSubscribedItems];
			
			SteamUGC.GetSubscribedItems(PublishedFileID, (uint) PublishedFileID.Length );
			for(int i = 0; i < PublishedFileID.Length; i++){
				// Already subscribed but not yet copied: no new request, just wait for the install
				// path.
				if(workshopId == "" + PublishedFileID[i]){
					return false;
				}
			}
			
			// ulong.Parse throws when workshopId is not a decimal number.
			SteamAPICall_t subscribe_handle = SteamUGC.SubscribeItem((PublishedFileId_t)ulong.Parse(workshopId));
			OnRemoteStorageSubscribePublishedFileResultCallResult.Set(subscribe_handle);
			
			return false;
		}
		return true;
	}
	
	
	//######################################################

	//Create_Workshop_Pack

	static string workshopPackFolder;
	static string workshopPackName;

	/// <summary>
	/// Set in OnCreateItemResult and passed, as a string, to the success delegate when submission
	/// completes.
	/// </summary>
	public static PublishedFileId_t workshopPackUploadId;

	public delegate void DelMessageFunc(string message);

	/// <summary>
	/// Stored per upload attempt and called from the Steam call results, so a later
	/// Try_Upload_Workshop_Pack replaces the callbacks of an upload still in flight.
	/// </summary>
	static DelMessageFunc TryUploadSuccess;
	static DelMessageFunc TryUploadFailure;
	
	/// <summary>
	/// Starts an upload of WORKSHOP_LOC/folder. The rest runs in OnCreateItemResult and
	/// OnSubmitItemUpdateResult, and exactly one of success or failure is called along the paths
	/// those handlers take.
	/// </summary>
	public static void Try_Upload_Workshop_Pack(string folder, string packName, DelMessageFunc success, DelMessageFunc failure){
		
		if(!new DirectoryInfo(WORKSHOP_LOC + folder).Exists){
			Debug.Log("Folder doesnt exist");
			failure("Folder doesn't exist");
			return;
		}
		
		// These statics must be set before CreateItem, because OnCreateItemResult reads them.
		workshopPackFolder = folder;
		workshopPackName = packName;
		TryUploadSuccess = success;
		TryUploadFailure = failure;
		
		SteamAPICall_t handle = SteamUGC.CreateItem((AppId_t)STEAM_APP_ID, EWorkshopFileType.k_EWorkshopFileTypeCommunity);
		// An invalid handle means the request never reached Steam, so no callback would ever come
		// and failure is reported here.
		if (handle == SteamAPICall_t.Invalid) { failure("Steam is not running"); return; }
		OnCreateItemResultCallResult.Set(handle);
	}
	
	public delegate void DelVoid_PublishedFileId_t(PublishedFileId_t publishedFileId);
	
	//Delete if duplicate from init or new workshop pack downloaded
	public static void DeleteIfAlreadyLoaded(string parent, string name){
	
		// Matches are judged by Workshop_Base.Equals against this probe built from parent and
		// name; all matches are removed from both lists.
		Workshop_Base w = new Workshop_Base(parent, name);
		
		// i is decremented after RemoveAt, so the element shifted into slot i is still checked.
		for(int i = 0; i < workshopKnights.Count; i++){
			if(w.Equals(workshopKnights[i])){
				workshopKnights.RemoveAt(i);
				i--;
			}
		}
		for(int i = 0; i < workshopIndividualSprites.Count; i++){
			if(w.Equals(workshopIndividualSprites[i])){
				workshopIndividualSprites.RemoveAt(i);
				i--;
			}
		}
	
	}
	
	/// <summary>
	/// Uses the same probe comparison as DeleteIfAlreadyLoaded but stops at the first match.
	/// </summary>
	public static bool IsAlreadyLoaded(string parent, string name){
	
		Workshop_Base w = new Workshop_Base(parent, name);
		
		foreach(Workshop_Knight b in workshopKnights){
			if(w.Equals(b)){
				return true;
			}
		}

        foreach (Workshop_IndividualSprite b in workshopIndividualSprites) {
            if (w.Equals(b)) {
                return true;
            }
        }

		return false;
	}

    /// <summary>
    /// Returns a new list with knights first, then individual sprites; changing it does not affect
    /// the shared lists.
    /// </summary>
    public static List<Workshop_Base> GetAllList() {
        List<Workshop_Base> allList = new List<Workshop_Base>();
        foreach (Workshop_Knight k in workshopKnights) {
            allList.Add(k);
        }
        foreach (Workshop_IndividualSprite k in workshopIndividualSprites) {
            allList.Add(k);
        }
        return allList;
    }

    /// <summary>
    /// Exchange sort by the item's file LastWriteTime, newest first: after pass i, slot i holds the
    /// latest of the remaining items.
    /// </summary>
    public static List<Workshop_Base> GetAllList_SortDateModified() {
        List<Workshop_Base> allList = GetAllList();

        for (int i = 0; i < allList.Count; i++) {
            for (int j = i+1; j < allList.Count; j++) {
                if (allList[j].GetFileInfo().LastWriteTime > allList[i].GetFileInfo().LastWriteTime) {
                    Workshop_Base f = allList[j];
                    allList[j] = allList[i];
                    allList[i] = f;
                }
            }
        }
        return allList;
    }

    /// <summary>
    /// Individual sprites are searched before knights, so when both share a workshop name the
    /// sprite is returned; null is returned, and logged, when neither matches.
    /// </summary>
    public static Workshop_Base GetWorkshopSprite(string workshopName) {
        Workshop_Base w = GetWorkshopIndividualSprite(workshopName);
        if (w != null) { return w; }
        w = GetWorkshopKnight(workshopName);
        if (w != null) { return w; }
        Debug.Log("Cannot find Workshop Sprite " + workshopName + "!");
        return null;
    }
    public static Workshop_Knight GetWorkshopKnight(string workshopName){

		foreach(Workshop_Knight b in workshopKnights){
			if(b.GetWorkshopName() == workshopName){
				return b;
			}
		}
		
		return null;
	}
	public static Workshop_IndividualSprite GetWorkshopIndividualSprite(string workshopName) {

		foreach(Workshop_IndividualSprite b in workshopIndividualSprites){
			if(b.GetWorkshopName() == workshopName){
				return b;
			}
		}

        return null;
    }

    //New stuffs------------------------------------------


    public struct FileSprite {

        /// <summary>
        /// Base file name without extension, relative to WORKSHOP_LOC.
        /// </summary>
        public string fileName;
        public Texture2D texture;
		/// <summary>
		/// Cached by GetTextureThumbnail; since FileSprite is a struct, the cache is kept only on
		/// the instance the method was called on.
		/// </summary>
		private Texture2D textureThumbnail;
        /// <summary>
        /// Loads WORKSHOP_LOC + fileName + ".png" at construction, so a missing file throws here.
        /// </summary>
        public FileSprite(string fileName) {
            this.fileName = fileName;
            texture = LoadTexture(fileName + ".png");
			texture.name = "Workshop_Texture_" + fileName;
			textureThumbnail = null;
        }
		/// <summary>
		/// Object type is inferred only from the exact pixel dimensions; any other size is Unknown.
		/// Only the first entry is used for thumbnails.
		/// </summary>
		public ObjectType[] GetPossibleObjectType() {
			if(texture.width == 256 && texture.height == 256) {
				return new ObjectType[]{ ObjectType.Weapon, ObjectType.Secondary };
			}
			if(texture.width == 256 && texture.height == 768) {
				return new ObjectType[] { ObjectType.Helmet, ObjectType.Armor };
			}
			if(texture.width == 1024 && texture.height == 1024) {
				return new ObjectType[] { ObjectType.Knight };
			}
			return new ObjectType[] { ObjectType.Unknown };
        }
		public Texture2D GetTextureThumbnail() {
			if(textureThumbnail!=null) { return textureThumbnail; }
			textureThumbnail = new Texture2D(256,256);
			// GetPixels counts from the bottom-left corner, which fixes the thumbnail regions
			// below.
			switch(GetPossibleObjectType()[0]) {
				// The unused 256x256 texture is replaced by the full source texture.
				case ObjectType.Unknown: {
					textureThumbnail = texture;
				}break;
				case ObjectType.Weapon: case ObjectType.Secondary: {
					// Covers the whole 256x256 sprite.
					textureThumbnail.SetPixels(texture.GetPixels(0,0,256,256));
				}break;
				case ObjectType.Helmet: case ObjectType.Armor: {
					// Rows 512 to 767 are the top third of a 256x768 sheet.
					textureThumbnail.SetPixels(texture.GetPixels(0,512,256,256));
				}break;
				case ObjectType.Knight: {
					// Takes x 128 to 383 and y 512 to 767 of a 1024x1024 sheet, a centred square
					// in the upper half.
					textureThumbnail.SetPixels(texture.GetPixels(128,512,256,256));
				}break;
			}
			textureThumbnail.Apply();
			return textureThumbnail;
		}
    }

    public enum ObjectType { Weapon, Secondary, Helmet, Armor, Knight, Unknown }

    /// <summary>
    /// Loads every .jpg directly in WORKSHOP_LOC, including defaultPreview.jpg if present, newest
    /// first, naming each texture after its file name without extension.
    /// </summary>
    public static List<Texture2D> GetPossibleThumbnailsInWorkshopLoc() {

        List<Texture2D> returnList = new List<Texture2D>();

        DirectoryInfo di2 = new DirectoryInfo(WORKSHOP_LOC);
        FileInfo[] fileInfo = di2.GetFiles("*.jpg");

        // Same newest-first exchange sort as GetAllList_SortDateModified, applied to the files'
        // own LastWriteTime.
        for (int i = 0; i < fileInfo.Length; i++) {
            for (int j = i + 1; j < fileInfo.Length; j++) {
                if (fileInfo[j].LastWriteTime > fileInfo[i].LastWriteTime) {
                    FileInfo f = fileInfo[j];
                    fileInfo[j] = fileInfo[i];
                    fileInfo[i] = f;
                }
            }
        }

        for (int i = 0; i < fileInfo.Length; i++) {

            string fileName = fileInfo[i].Name.Substring(0, fileInfo[i].Name.Length - 4);
            Texture2D newTexture = LoadTexture(fileName + ".jpg");
            newTexture.name = fileName;
            returnList.Add(newTexture);
        }
        
        return returnList;
    }

    /// <summary>
    /// Lists root-level .png files newest first and loads each as a FileSprite, so every texture is
    /// decoded immediately.
    /// </summary>
    public static List<FileSprite> GetFileSpriteListInWorkshopLoc() {

        List<FileSprite> returnList = new List<FileSprite>();

        DirectoryInfo di2 = new DirectoryInfo(WORKSHOP_LOC);
        FileInfo[] fileInfo = di2.GetFiles("*.png");

        for (int i = 0; i < fileInfo.Length; i++) {
            for (int j = i + 1; j < fileInfo.Length; j++) {
                if (fileInfo[j].LastWriteTime > fileInfo[i].LastWriteTime) {
                    FileInfo f = fileInfo[j];
                    fileInfo[j] = fileInfo[i];
                    fileInfo[i] = f;
                }
            }
        }

        for (int i = 0; i < fileInfo.Length; i++) {

            string fileName = fileInfo[i].Name.Substring(0, fileInfo[i].Name.Length - 4);
            returnList.Add(new FileSprite(fileName));
        }
        
        return returnList;
    }

    /// <summary>
    /// Turns a loose root .png into a one-item pack folder holding a copy of the image and a
    /// generated .ini.
    /// </summary>
    public static void CreateObject(FileSprite fileSprite, string objectName, string objectType, string spawnAs, int useCount) {
        
        string folderName = fileSprite.fileName;
        // The folder name gets "_2", "_3", and so on until free: if "hero" exists it becomes
        // "hero_2".
        int k = 2;
        while (System.IO.Directory.Exists(Workshop.WORKSHOP_LOC + folderName + "/")) {
            folderName = fileSprite.fileName + "_" + k;
            k++;
        }

        Directory.CreateDirectory(WORKSHOP_LOC + folderName);
        FileInfo ff = new FileInfo(WORKSHOP_LOC + fileSprite.fileName + ".png");
        ff.CopyTo(WORKSHOP_LOC + folderName + "/" + ff.Name, true);

        // The .ini takes the image's name rather than the folder's, so it pairs with the copied
        // .png even when the folder got a suffix.
        string fileName = fileSprite.fileName + ".ini";
        string output = string.Empty;
        output += "Type=" + objectType + "\n";
        output += "Name=" + objectName + "\n";
		// Any spawnAs value other than the three listed keeps the "FE" default, the same as
		// "Both".
		string spawnAsVal = "FE";
		switch(spawnAs) {
			case "Both": { spawnAsVal = "FE"; } break;
			case "Friendly": { spawnAsVal = "F"; } break;
			case "Enemy": { spawnAsVal = "E"; } break;
		}
		output += "SpawnAs=" + spawnAsVal + "\n";
        // The last line is written without a trailing newline.
        output += "UseCount=" + useCount;
        File.WriteAllText(WORKSHOP_LOC + folderName + "/" + fileName, output);
    }

    /// <summary>
    /// Creates a pack folder named after packName with spaces removed, plus "_2", "_3", and so on
    /// when taken. It copies each item's .png and .ini into it and adds the thumbnail as
    /// preview.jpg. Returns the folder name relative to WORKSHOP_LOC.
    /// </summary>
    public static string CreatePack(List<Workshop_Base> list, string packName, string thumbnailFile) {

        string folderName = packName.Replace(" ", string.Empty);
        int i = 2;
        while (System.IO.Directory.Exists(WORKSHOP_LOC + folderName + "/")) {
            folderName = packName.Replace(" ", string.Empty) + "_" + i;
            i++;
        }
        
        System.IO.Directory.CreateDirectory(WORKSHOP_LOC + folderName);

        // Each item's files are located through its parent folder and name; a missing .png or .ini
        // makes CopyTo throw partway through.
        foreach (Workshop_Base b in list) {
            FileInfo f = new FileInfo(WORKSHOP_LOC + b.parent + "/" + b.name + ".png");
            f.CopyTo(WORKSHOP_LOC + folderName + "/" + f.Name, true);
            f = new FileInfo(WORKSHOP_LOC + b.parent + "/" + b.name + ".ini");
            f.CopyTo(WORKSHOP_LOC + folderName + "/" + f.Name, true);
        }

        // thumbnailFile names a root-level .jpg without extension, such as one returned by
        // GetPossibleThumbnailsInWorkshopLoc.
        FileInfo ff = new FileInfo(WORKSHOP_LOC + thumbnailFile + ".jpg");
        ff.CopyTo(WORKSHOP_LOC + folderName + "/preview.jpg", true);

        Debug.Log("Created workshop pack: " + packName + "; " + folderName);

        return folderName;
    }

    public static void MakeSureDefaultPreviewExists() {
        
        Debug.Log( "Making sure defaultPreview.jpg exists");

        Directory.CreateDirectory(WORKSHOP_LOC);
        if (!File.Exists(WORKSHOP_LOC + "defaultPreview.jpg")) {
            // The fallback preview is a freshly created 256x256 texture encoded as JPG, written
            // only when the file is absent.
            File.WriteAllBytes(WORKSHOP_LOC + "defaultPreview.jpg", new Texture2D(256, 256).EncodeToJPG());
        }
    }
}
