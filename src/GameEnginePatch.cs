/*
 * Loads a cached patch property list at startup, then, when the build configuration allows,
 * downloads a fresh copy from a storage bucket. On success the new list replaces the cached one
 * and is written back to local storage. Every GameObject in the scene then receives an
 * "ApplyPatch" message, and subscribers to the static event are called after that. Other code can
 * poll isDownloading and hasDownloaded for progress; a failed download clears isDownloading but
 * leaves hasDownloaded false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class GameEnginePatch : GameEngineSingleton<GameEnginePatch> {
    private string localCacheFileName = "patch_v1.plist";
    public bool isDownloading = false;
    public bool hasDownloaded = false;
    public GameEnginePropertyList plist;
    public delegate void PatchDownloadedDelegate();
    public static event PatchDownloadedDelegate patchDownloadedDelegate;
    private IEnumerator DownloadPatch() {
        string patchURL = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/patch_v1.plist";
        TimeSpan t = (DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0));
        // Seconds since 1970 make each request URL different, so intermediate caches cannot return
        // an older copy.
        patchURL += "?nocache=" + t.TotalSeconds;
        WWW www = new WWW(patchURL);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            PatchDownloaded(www);
        } else {
            Debug.Log("Patch: Failed to download patch, " + www.error);
            isDownloading = false;
        }
    }
    private void PatchDownloaded(WWW www) {
        plist = new GameEnginePropertyList();
        plist.LoadFromString(www.text);
        plist.SaveToFile(GameEngineStorage.GetAbsoluteStoragePath(localCacheFileName), "PATCH_CACHE_KEY_PLACEHOLDER");

        isDownloading = false;
        hasDownloaded = true;
        var objects = FindObjectsOfType<GameObject>();
        foreach (var item in objects) 
        {
            // DontRequireReceiver lets objects without an ApplyPatch method be skipped without
            // errors.
            item.SendMessage("ApplyPatch",SendMessageOptions.DontRequireReceiver);
        }    
        if(patchDownloadedDelegate != null) patchDownloadedDelegate();
    }

    void Awake() {
        isDownloading = true;
        
        plist = new GameEnginePropertyList();
        // If the cache cannot be loaded, an empty list is used, so plist is never null.
        if(!plist.LoadFromFile(GameEngineStorage.GetAbsoluteExistingStoragePath(localCacheFileName), "PATCH_CACHE_KEY_PLACEHOLDER")) {
            plist = new GameEnginePropertyList();
        }
        if(GameEngine.buildConfiguration.supportsPatchDownload)	{
            StartCoroutine("DownloadPatch");
        } else {
            isDownloading = false;
            // hasDownloaded is set even though nothing was fetched, so waiting code goes ahead
            // with the cached list.
            hasDownloaded = true;
        }
    }
}
