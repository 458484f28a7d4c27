/*
 * Loads JSON-backed objects from a Resources text asset or from a file in the persistent data
 * folder.
 */
using System.IO;
using UnityEngine;

public class LoadJson :MonoBehaviour
{
    public  static T LoadJsonFromFile<T>(string path)
    {
        // path is a Resources path without extension.
        return JsonUtility.FromJson<T>(Resources.Load<TextAsset>(path).text);

    }
    public static T ReadJson<T>(string path) {
        path = Path.Combine(Application.persistentDataPath, path + ".json");
         
        // A missing file is created empty before it is read.
        if (!File.Exists(path))
        {
            Debug.Log("读取的文件不存在！");
            if (!File.Exists(path))
            {
                Debug.Log("已新建");

                File.Create(path).Dispose();
            }
           



        }
        return JsonUtility.FromJson<T>(File.ReadAllText(path));
    }
}
