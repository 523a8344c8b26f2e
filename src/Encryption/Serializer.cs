/*
 * Converts objects to and from byte arrays with BinaryFormatter. Serialize needs a serialisable
 * type, and deserialisation rebuilds whatever type the bytes describe.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;


namespace Encryption
{
    public static class Serializer
    {
        public static void Serialize(object in_data, out Byte[] out_bytes)
        {
            using (System.IO.MemoryStream memory_stream = new System.IO.MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize( memory_stream, in_data );
                out_bytes = memory_stream.ToArray();
                formatter = null; // GCに回収させる

                memory_stream.Close();
            }
        }
        /// <summary>
        /// Reads from in_stream at its current position; in_bytes is not read.
        /// </summary>
        public static void DeSerialize(out object out_data, Byte[] in_bytes, System.IO.Stream in_stream)
        {
            BinaryFormatter formatter = new BinaryFormatter();

            out_data = ( formatter.Deserialize( in_stream ) );
            formatter = null; // GCに回収させる
        }
        public static void DeSerialize<T>(out T out_data, Byte[] in_bytes)
        {
            using (System.IO.MemoryStream memory_stream = new System.IO.MemoryStream())
            {
                memory_stream.Write(in_bytes, 0, in_bytes.Length);
                // Write leaves the position at the end, so rewinding is needed for Deserialize to
                // see the data.
                memory_stream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter formatter = new BinaryFormatter();

                // Throws InvalidCastException when the stored object is not a T.
                out_data = (T)(formatter.Deserialize(memory_stream));
                formatter = null; // GCに回収させる

                memory_stream.Close();
            }
        }
    }
}
