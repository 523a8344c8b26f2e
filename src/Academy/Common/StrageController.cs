/*
 * Writes an object as JSON to a file under Application.persistentDataPath and reads it back; path
 * is appended directly to that directory string.
 */
using System.IO;
using UnityEngine;

namespace Academy.Common
{
    public class StrageController
    {
        public static void DataSave(string path, object obj)
        {
            var json = JsonControl.ToJson(obj);

            string filePath = Application.persistentDataPath + path;
            FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fs);

            // BinaryWriter.Write(string) puts a length prefix before the UTF-8 bytes, which
            // ReadString in DataLoad consumes; FileMode.Create overwrites an existing file.
            bw.Write(json);
            bw.Close();
        }

        public static T DataLoad<T>(string path)
        {
            string filePath = Application.persistentDataPath + path;
            // FileMode.Open throws when the file does not exist.
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);

            T datas = default(T);
            if (br != null)
            {
                var json = br.ReadString();
                datas = JsonControl.ToObject<T>(json);
                br.Close();
            }

            return datas;
        }
    }
}
