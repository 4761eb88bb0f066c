/*
 * Sends leveled messages to the Unity console and can also append them, with a timestamp, to text
 * files in a Log folder beside the app's data directory. A lazily created singleton fixes the
 * folder path on first access. Each Log call then creates the folder if needed, opens, writes and
 * closes the file itself, and resets the file once it passes about 2 MB.
 */
using System;
using System.IO;
using UnityEngine;

public class LogManager
{
    public enum eLogType
    {
        NORMAL = 0,
        WARNING,
        ERROR,
    }

	private static LogManager _Instance;
    private static string _LogFolderPath = string.Empty;

    #region Getter & Setter
    public static LogManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new LogManager();
                _Instance.Init();
            }
            return _Instance;
        }
    }
    #endregion

	public void Init()
	{
		_LogFolderPath = pathForDocumentsFile("Log");
	}

    public string pathForDocumentsFile(string filename)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS dataPath ends in "/Data" inside the app bundle; e.g. ".../App.app/Data" loses
            // those 5 characters and then the bundle segment, leaving the container that holds
            // Documents.
            string str = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            str = str.Substring(0, str.LastIndexOf('/'));
            return Path.Combine(Path.Combine(str, "Documents"), filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
        else
        {
            // Elsewhere the parent of dataPath is used, e.g. C:/Game/Assets gives C:/Game/Log.
            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
    }

	public void Log(eLogType eType, string logMsg, string fileNamePath = "Log.txt", bool bWrite = true)
	{
		switch (eType)
        {
            case eLogType.NORMAL:
                Debug.Log(logMsg);
                logMsg = "[NORMAL] " + logMsg;
                break;
            case eLogType.WARNING:
                Debug.LogWarning(logMsg);
                logMsg = "[WARNING] " + logMsg;
                break;
            case eLogType.ERROR:
                Debug.LogError(logMsg);
                logMsg = "[ERROR] " + logMsg;
                break;
            // An unlisted value is reported and nothing is written.
            default:
                Debug.LogError("There is no LogType~!!");
                return;
        }

		if (bWrite == false) { return; }

		if (Directory.Exists(_LogFolderPath) == false)
		{
			Directory.CreateDirectory(_LogFolderPath);
		}
		
		// An empty name falls back to Log.txt.
		if (fileNamePath == string.Empty)
		{
			fileNamePath = "Log.txt";
		}

        // The name is resolved through the same base path, so files land in the folder created
        // above, e.g. Log/Log.txt.
        fileNamePath = pathForDocumentsFile("Log/" + fileNamePath);
		
		FileStream fs = null;
		fs = new FileStream(fileNamePath, FileMode.Append);
		// Files over 2048000 bytes are reopened with Create, which truncates them, so this message
		// starts a fresh file.
		if (fs.Length > 2048000)
        {
            //2MB 마다 초기화
            fs.Close();
            fs = new FileStream(fileNamePath, FileMode.Create, FileAccess.Write);
        }
		
		// 기존 파일에 덮어쓰거나, 새로운 파일 생성 
		StreamWriter sw = new StreamWriter(fs); 
		// 파일에 기록할 문자열
		string writeStr = DateTime.Now.ToString("[yyyyMMdd hh:mm:ss]") + "  " + logMsg; 
		sw.WriteLine(writeStr);
		// 파일 닫기
		sw.Close();
		fs.Close();
	}
    
    void OnDestroy()
    {
        _Instance = null;
    }
}
