/*
 * Moves data between memory and a file, optionally through AES. Set* methods fill a pending save
 * buffer that Save writes, and Load fills a separate loaded buffer that Get* methods read. The two
 * buffers are independent, so Get* never sees Set* data unless it is saved and loaded again. Text
 * defaults to UTF-16, matching the AES text methods. Load and Save log failures instead of
 * throwing, reporting them as null data or a false result.
 */
using System;
using System.IO;
using System.Text;
using LitJson;

using UnityEngine;


namespace Encryption
{
    public class SecureFile : IDisposable
    {
        private string file_path;
        private byte[] save_data;
        private byte[] load_data;

        public SecureFile() { }

        // 読み込み済みのデータから作る
        public SecureFile(byte[] in_data)
        {
            // Lets GetText, GetByte and GetJson work on bytes already in memory without reading a
            // file.
            load_data = in_data;
        }

        // エンコード指定なし (デフォルトはUnicode)
        public void SetText(string in_data)
        {
            this.SetText(in_data, Encoding.Unicode);
        }
        public void SetText(string in_data, Encoding encode)
        {
            // Replaces any earlier pending save data.
            save_data = encode.GetBytes(in_data);
        }

        // エンコード指定なし (デフォルトはUnicode)
        public string GetText()
        {
            return GetText(Encoding.Unicode);
        }
        public string GetText(Encoding encode)
        {
            // Null when nothing was loaded or the last load failed.
            if (load_data == null) { return null; }
            return encode.GetString(load_data);
        }

        public void SetByte(byte[] in_data)
        {
            save_data = in_data;
        }

        public byte[] GetByte()
        {
            return load_data;
        }

        // UnicodeでJsonにして保存
        public void SetJson(System.Object in_data)
        {
            // The exporter is registered globally on JsonMapper, again on every call, so every
            // later serialisation also writes float values as doubles.
            JsonMapper.RegisterExporter<Single>(
              (obj, writer) => writer.Write(Convert.ToDouble(obj))
              );

            string jsonStr = JsonMapper.ToJson(in_data);
            save_data = Encoding.Unicode.GetBytes(jsonStr);
        }

        // Unicodeでjsonとして読み込み
        public T GetJson<T>() where T : class
        {
            // These importers stay registered for all later JsonMapper conversions in the process.
            // They turn JSON doubles into float and JSON strings into decimal wherever those
            // target types are requested.
            JsonMapper.RegisterImporter(( System.Double input ) => { return Convert.ToSingle(input); });
            JsonMapper.RegisterImporter(( System.String input ) => { return Convert.ToDecimal(input); });

            return GetJson<T>(Encoding.Unicode);
        }
        public T GetJson<T>(Encoding encode) where T : class
        {
            // Returns null both when nothing is loaded and when parsing throws any exception, so a
            // null result does not tell the two apart.
            if (this.GetText(encode) == null) { return null; }
            string json = this.GetText(encode);
            T result= null;
            try
            {
                result = JsonMapper.ToObject<T>(json);
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        public void Load( string path, string file_name, AES aes, out Byte[] out_bytes )
        {
            file_path = Path.Combine(path, file_name);
            _load( file_path, aes, out out_bytes );
        }

        public void Load( string path, AES aes, out Byte[] out_bytes )
        {
            file_path = path;
            _load( file_path, aes, out out_bytes );
        }

        public bool Save( string path, string file_name, AES aes = null, bool ios_backup_flag = false )
        {
            file_path = Path.Combine( path, file_name );
            return _save( file_path, aes );
        }

        public bool Save( string path, AES aes = null, bool ios_backup_flag = false)
        {
            file_path = path;
            return _save( file_path, aes );
        }
        public void Dispose()
        {
            // load_data is left in place, so loaded data stays readable after Dispose.
            file_path = null;
            save_data = null;
        }

        private void _load( string path, AES aes, out Byte[] out_bytes )
        {
            // Reset first, so a missing file, a failed decryption or an I/O exception all leave
            // the result null. A missing file is not logged.
            load_data = null;
    
            try
            {
                if( File.Exists(path) )
                {
                    if( aes != null ) // AES有効ならロードしたデータを復号化する
                    {
                        Byte[] _encoded_bytes = File.ReadAllBytes(path);
                        load_data = aes.Decrypt(_encoded_bytes);
                        if (load_data == null)
                        {
                            Debug.LogError(string.Format("Failed load data({0}).", path));
                        }
                    }
                    else // そのまま読み込む
                    {
                        load_data = File.ReadAllBytes(path);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // out_bytes is the same array as load_data, not a copy.
            out_bytes = load_data;
        }

        private bool _save( string path, AES aes = null, bool ios_backup_flag = false )
        {
            try
            {
                // With no pending data nothing is written and false is returned, leaving any
                // existing file untouched.
                if (save_data == null)
                {
                    return false;
                }
                if( aes != null )
                {
                    Byte[] _encoded_bytes = aes.EncryptToByte(save_data);

                    File.WriteAllBytes(path, _encoded_bytes);

                    return true;
                }
                File.WriteAllBytes( path, save_data );

                return true; // セーブ成功
            }
            catch( Exception e )
            {
                Debug.LogException(e);
                return false;
            }  
        }
    }
}
