/*
 * A singleton that loads a password-protected property list save file when it wakes and keeps it
 * in memory. It records the install type, install and version dates and the total play time, then
 * writes the file back. The path helpers ask Android through JNI for the app's files directory and
 * fall back to persistentDataPath or a fixed package path; the existing-path helper also checks
 * several older locations. Play time is the saved total plus seconds since startDate, and it is
 * stored on pause and quit. WriteToFileAtomically writes a .tmp file next to the target, then
 * moves it over the target.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using UnityEngine;

[Prefab]
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage>
{
    public GameEnginePropertyList plist;
    public string storageFileName = string.Empty;
    /// <summary>
    /// UNKNOWN until OnAppConfigDownloaded records FREE or PAID for a first install.
    /// </summary>
    public InstallType appFirstInstallType;
    public DateTime installVersionDate;
    public DateTime installDate;
    public DateTime startDate;
    /// <summary>
    /// Play time saved before this session started or resumed; playedSeconds adds the time since
    /// startDate.
    /// </summary>
    public int lastPlayedSeconds;


    public enum InstallType
    {
        UNKNOWN,
        FREE,
        PAID
    }

    // Returns the internal data store path
    public static string GetInternalStoragePath(string fileName)
    {
        // The starting value, which is kept if any JNI call below throws before result is
        // reassigned.
        string result=Path.Combine(Application.persistentDataPath, fileName);

        string packageFilesPath = "/data/data/" + Application.identifier +"/files/"+fileName;
        
        
        // Asks the current Android activity for getFilesDir().getAbsolutePath() through raw JNI,
        // then appends the file name.
        try
        {
            IntPtr objectClass = AndroidJNI.FindClass("android/content/ContextWrapper");
            IntPtr methodID = AndroidJNIHelper.GetMethodID(objectClass, "getFilesDir", "()Ljava/io/File;");

            using(var unityPlayerJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using(var currentActivityObject = unityPlayerJC.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    IntPtr filesDir = AndroidJNI.CallObjectMethod(currentActivityObject.GetRawObject(), methodID, new jvalue[0]);

                    IntPtr fileClass = AndroidJNI.FindClass("java/io/File");
                    IntPtr getAbsolutePath = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");
                    result = AndroidJNI.CallStringMethod(filesDir, getAbsolutePath, new jvalue[0]);
                    //this should return: /data/data/com.xxxx/files/
                    if (result!=null)
                        result = Path.Combine(result, fileName);
                }
            }
        }
        catch(Exception e)
        {
            // Any exception is only logged, and result keeps whatever value it had.
            Debug.Log(e.ToString());
        }

        // we still haven't got a result, then return the default app files path
        if(result==null)
        {
            // Reached when the JNI path call returned null.
            result = packageFilesPath;
        }

        return result;
    }

    // Returns the path where we should store the game save, no existance tests.
    public static string GetAbsoluteStoragePath(string fileName)
    {
        return GetInternalStoragePath(fileName);
    }

    // Returns the path of an existing game save, falling back to the storage path.
    public static string GetAbsoluteExistingStoragePath(string fileName)
    {
        string result = GetInternalStoragePath(fileName);

        try
        {
            // In the editor the internal path is used as is; elsewhere the candidates are checked
            // in order, and if none exists the internal path is used.
            if (!Application.isEditor && !File.Exists(result))
            {
                result = "/data/data/" + Application.identifier +"/files/"+fileName;
                if (!File.Exists(result))
                {
                    result = "/data/data/" + Application.identifier + "/"+fileName;

                    if (!File.Exists(result))
                    {
                        result = Application.persistentDataPath+"/"+fileName;
                        if (!File.Exists(result))
                        {
                            result = GetAbsoluteStoragePath(fileName);
                        }
                    }
                }
            }
        }
        catch
        {
            // wierd ... on Android we get Exceptions thrown ...can safely skip this and use the default using
            result = GetAbsoluteStoragePath(fileName);
        }

        return result;
    }



    void Awake()
    {
        storageFileName = "gameData.plist";
        plist = new GameEnginePropertyList();
        string fileName=storageFileName;
        string password="<storage-password>";
        string path = GetAbsoluteExistingStoragePath(fileName);
        plist.LoadFromFile(path,password);


        // An empty LastPlayedVersion means no earlier save, so this is the first run after
        // install.
        if (plist.getString("LastPlayedVersion", string.Empty)==string.Empty)
        {
            // a new installation
            plist.setString("LastPlayedVersion", "0.0");  // THIS marks the first install !!!
            plist.setDate("InstallDate", DateTime.Now);

            plist.setString("InstallType","UNKNOWN");
            appFirstInstallType=InstallType.UNKNOWN;
        }
        else
        {
            // Any other stored value leaves appFirstInstallType at its default, UNKNOWN.
            string valueString = plist.getString("InstallType", string.Empty);

            if (valueString=="FREE")
                appFirstInstallType=InstallType.FREE;
            else if (valueString=="PAID")
                appFirstInstallType=InstallType.PAID;
        }


        // check if this is a version upgrade
        string currentVersion = GameEngine.buildConfiguration.gameVersion;
        string lastVersion= plist.getString("LastPlayedVersion", "0.0");

        // On a first install the stored version is "0.0", so this branch also runs unless
        // gameVersion is "0.0", stamping InstallVersionDate.
        if (currentVersion!=plist.getString("LastPlayedVersion", string.Empty))
        {
            Debug.Log("GameEngineStorage: Version upgrade from "+plist.getString("LastPlayedVersion", string.Empty)+" to "+currentVersion);
            plist.setString("LastPlayedVersion",currentVersion);

            // first run of this version!
            plist.setDate("InstallVersionDate",DateTime.Now);

            GameEngine.ResetAskToRateApp();
        }

        // Fills dates missing from saves written without them, so the reads below return real
        // dates, not MinValue.
        if (!plist.ContainsKey("InstallDate"))
            plist.setDate("InstallDate", DateTime.Now);

        if (!plist.ContainsKey("InstallVersionDate"))
            plist.setDate("InstallVersionDate", DateTime.Now);

        installVersionDate = plist.getDate("InstallVersionDate", DateTime.MinValue);
        installDate = plist.getDate("InstallDate", DateTime.MinValue);

        startDate = DateTime.Now;


        lastPlayedSeconds =plist.getInt("PlayTimeSeconds",0);
        // A negative stored total is treated as 0.
        if (lastPlayedSeconds<0)
            lastPlayedSeconds=0;


        // Writes the keys set above straight away, though the save may have been read from an
        // older location.
        Save();
    }



    public int playedSeconds 
    {
        get
        {
            // For example, 100 saved seconds and 30 seconds since startDate give 130.
            return lastPlayedSeconds + (int)DateTime.Now.Subtract(startDate).TotalSeconds;
        }
    }

    public int playedSecondsSession
    {
        get
        {
            return (int)DateTime.Now.Subtract(startDate).TotalSeconds;
        }
    }

    public void OnAppConfigDownloaded ()
    {
        string valueString = plist.getString("InstallType", string.Empty);

        // initial install?
        if (valueString==string.Empty || valueString=="UNKNOWN")
        {
            // get remote app config
            bool appIsFree = System.Convert.ToBoolean(GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.GetValueForPath("Pricing/AppIsFreeOnAppStore",false));
            if (appIsFree==true)
            {
                appFirstInstallType=InstallType.FREE;
                plist.setString("InstallType","FREE");

                Debug.Log("GameEngineStorage: mark game as FREE install");

                GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("App:Install:Version:"+GameEngine.buildConfiguration.gameVersion+":Free");
            }
            else
            {
                appFirstInstallType=InstallType.PAID;
                plist.setString("InstallType","PAID");

                Debug.Log("GameEngineStorage: mark game as PAID install");

                GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("App:Install:Version:"+GameEngine.buildConfiguration.gameVersion+":Paid");
            }
        }
    }


	void Start()
	{
	}
	
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// Stores the total so far, so that on resume the total can be reloaded and startDate
			// reset.
			Save(true);
		}
		else
		{
			// Time in the background is not played: count on from the total saved at the pause.
			lastPlayedSeconds = plist.getInt("PlayTimeSeconds", lastPlayedSeconds);
			startDate = DateTime.Now;
		}
	}

	void OnApplicationQuit()
	{
		Save(true);
	}

    // store timing metrics
    public void Save(bool setPlayTime)
    {
        // Writes the current total play time before saving when asked to.
        if (setPlayTime==true)
            plist.setInt("PlayTimeSeconds",playedSeconds);

        Save();
    }

    public void Save()
    {
        // Always writes to the internal storage path, not to an older location that
        // GetAbsoluteExistingStoragePath may have found.
        plist.SaveToFile(GetAbsoluteStoragePath(storageFileName),"<storage-password>");
    }




    public static bool WriteToFileAtomically(string path, byte[] data)
    {
        bool result = false;

        string pathTmp = path+".tmp";

        // clean up tmp file if its left over from earlier sessions
        try { File.Delete(pathTmp); } catch (Exception)
        {}

        FileStream fTmp = null;

        try
        {
            fTmp = new FileStream(pathTmp, FileMode.Create, FileAccess.Write);
            if (fTmp!=null)
            {
                fTmp.Write(data,0,data.Length);
                fTmp.Flush();
                fTmp.Close(); fTmp = null;

                // Replaces the target only after the whole file is written, so the target holds
                // either the old contents or the new ones.
                File.Move(pathTmp, path, true);
                result = true;
            }
            
        }
        catch (Exception)
        {
            // Closes the temporary stream if writing or moving failed; the method then logs and
            // returns false.
            if(fTmp!=null)
                fTmp.Close();
        }

        if (result==false)
        {
            Debug.Log("GameEngineStorage: failed to save "+path);
            return false;
        }

        return true;
    }

}
