/*
 * Writes and reads the GameState and PlatformUtilItems objects as binary files with
 * BinaryFormatter. Both saves write to Application.persistentDataPath, while both loads go through
 * checkFile, which keeps that directory when the file is there and otherwise asks Android for the
 * app's files directory. The loads return null when the file is missing or reading fails in a
 * caught way, so callers must treat null as no saved data.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public static class PersistancePays  
{
	/// <summary>
	/// Makes concurrent Save calls run one at a time, so they do not write savedGames.gd
	/// simultaneously.
	/// </summary>
	private static System.Object locker = new System.Object();
	
    /// <summary>
    /// Used by checkFile only when the Android query returns a null path.
    /// </summary>
    private const string INTERNAL_DATA_PATH = "/data/data/com.soltavex.potfarmhighprofits/files";


    public static void Save(GameState game)
    {
	
		lock(locker)
		{
	        BinaryFormatter bf = new BinaryFormatter();
	
			FileStream file = null;
			try
			{
					// Overwrites any previous save; on an exception the error is logged, the file
					// closed, and the method returns without rethrowing.
					file = File.Create(Application.persistentDataPath + "/savedGames.gd");
				
	            bf.Serialize(file, game);
			
			}catch(System.Exception e)
			{
				Debug.Log("saveGame exception " + e);
				if(file != null)
				{
					file.Close();
				}
				return;
			}
			if(file != null)
			{
		        file.Flush();
		        file.Close();
			}
			
			
		}
		
    }

	/// <summary>
	/// Returns null when the file is missing, empty, or fails to open or deserialize; the finally
	/// block closes the stream on every path.
	/// </summary>
	public static GameState Load()
    {
        string path = checkFile("savedGames.gd");

        if (File.Exists(path + "/savedGames.gd"))
        {
            FileStream file = null;
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                file = File.Open(path + "/savedGames.gd", FileMode.Open);
				long len = file.Length;
				// An empty file is treated as no save instead of being handed to the deserializer.
				if(len.Equals(0))
				{
					return null;
				}
				GameState game = (GameState)bf.Deserialize(file);

	
	            file.Close();
	            return game;
            }
			catch (System.Exception e)
			{
				Debug.Log("loadGame exception " + e);
			}
			finally
			{
				if (file != null)
				{
					file.Close();
				}
			}
        }
        else
        {
            Debug.Log("savedGames not found.");
            return null;
        }
        return null;
    }

    /// <summary>
    /// Only SerializationException is swallowed; other exceptions propagate after finally closes
    /// the file.
    /// </summary>
    public static void SavePlatformUtils(PlatformUtilItems pui)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/platformItems.gd");
        try
        {
            bf.Serialize(file, pui);
            file.Flush();
        }
        catch (System.Runtime.Serialization.SerializationException) { }
        finally
        {
            file.Close();
        }

    }

    /// <summary>
    /// Returns null when the file is missing or fails to deserialize; the stream is closed either
    /// way.
    /// </summary>
    public static PlatformUtilItems LoadPlatformUtils()
    {
        string path = checkFile("platformItems.gd");
        if (File.Exists(path + "/platformItems.gd"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(path + "/platformItems.gd", FileMode.Open);
            PlatformUtilItems pui = null;
            try
            {
                pui = (PlatformUtilItems)bf.Deserialize(file);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                Debug.LogError("Exception loading: " + e.Message);

            }
            finally
            {
                file.Close();
            }
            return pui;
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// Returns the directory holding filename: persistentDataPath when the file is there, otherwise
    /// the absolute path from the activity's getFilesDir through JNI, or INTERNAL_DATA_PATH if that
    /// call yields null.
    /// </summary>
    private static string checkFile(string filename)
    {
        Debug.Log("Checking Load: " + Application.persistentDataPath + " for " + filename);
        string path = Application.persistentDataPath;

        if (!File.Exists(Application.persistentDataPath + "/" + filename))
        {
            try
            {
                IntPtr contextClass = AndroidJNI.FindClass("android/content/ContextWrapper");
                IntPtr getFilesDirMethod = AndroidJNIHelper.GetMethodID(contextClass, "getFilesDir", "()Ljava/io/File;");

                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject objActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        IntPtr dataPath = AndroidJNI.CallObjectMethod(objActivity.GetRawObject(), getFilesDirMethod, new jvalue[0]);
                        IntPtr fileClass = AndroidJNI.FindClass("java/io/File");
                        IntPtr absPathMethod = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");
                        path = AndroidJNI.CallStringMethod(dataPath, absPathMethod, new jvalue[0]);
                        if (path != null)
                        {
                            Debug.Log("Got internal path: " + path);

                        }
                        else
                        {
                            Debug.Log("Using fallback path");
                            path = INTERNAL_DATA_PATH;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any JNI failure is logged and leaves path as persistentDataPath, where the
                // caller's File.Exists check then fails.
                Debug.Log(e.ToString());
            }
        }



        return path;
    }
}
