/*
 * Converts objects to and from flat byte arrays by reflection, giving each public field the fixed
 * number of bytes set by FixedSizeAttribute. GetBytes and GetDataSize walk the fields in the order
 * GetMembers returns them, and SetBytes reads them back in that same order, so the writer and the
 * reader must see the same type. Values are encoded with BitConverter or, for strings,
 * Encoding.Unicode, then cut or zero-filled to the declared size.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.IO;
using UnityEngine;

public class StructConverter
{
    /// <summary>
    /// Declares how many bytes a field takes in the serialized data; every serialized field needs
    /// one.
    /// </summary>
    [AttributeUsage (AttributeTargets.Field)]
    public class FixedSizeAttribute : Attribute 
    {
        private int length_;

        public FixedSizeAttribute(int length) 
		{ 
			length_ = length; 
		}

        public int length
		{ 
			get { return length_; } 
		}
    }

    private const BindingFlags binding_ =
        (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    /// <summary>
    /// Concatenates each field's fixed-size block; for an int field of size 4 followed by a string
    /// field of size 8, the result is 12 bytes.
    /// </summary>
    public static byte[] GetBytes<T> (T target)
    {
        using (var stream = new MemoryStream ())
        {
            var type = target.GetType ();
            foreach (var v in GetMemberVariables(type))
            {
                var field = type.GetField (v.Name, binding_);
                WriteFieldValueBytes (stream, target, field);
            }
            return stream.ToArray ();
        }
    }

    public static void SetBytes<T> (out T target, byte[] data) 
        where T : new()
    {
        var target_value = new T ();
        var type = target_value.GetType();
        // Fields are set on a boxed object, so writes to a value-type target are kept instead of
        // landing in a temporary copy; the result is unboxed at the end.
        object obj = Activator.CreateInstance (type);
        // data must hold at least the sum of all field sizes; byte_index advances by each field's
        // size.
        int byte_index = 0;
        foreach (var v in GetMemberVariables(type))
        {
            var field = type.GetField (v.Name, binding_);
            var size = GetFixedSize (field);
            var bytes = new byte[size];
            for (int i = 0; i < size; i++)
                bytes[i] = data[byte_index+i];
            field.SetValue (obj, ToValue<T>(bytes, field));
            byte_index += size;
        }
        target = (T)obj;
    }

    /// <summary>
    /// Sums the declared sizes, which matches the length GetBytes returns.
    /// </summary>
    public static int GetDataSize<T> (T target) 
    {
        int result = 0;
        var type = target.GetType ();
        foreach (var v in GetMemberVariables(type))
        {
            var field = type.GetField (v.Name, binding_);
            result += GetFixedSize (field);
        }
        return result;
    }

    private static MemberInfo[] GetMemberVariables (Type type)
    {
        List<MemberInfo> result = new List<MemberInfo> ();
        // GetMembers without flags lists public members only, so non-public fields are never
        // serialized.
        var members = type.GetMembers ();
        foreach (var v in members)
        {
            if (v.MemberType == MemberTypes.Field)
                result.Add (v);
        }
        return result.ToArray ();
    }

    private static int GetFixedSize (FieldInfo field) 
    {
        // A field without the attribute logs an error.
        Attribute attr = Attribute.GetCustomAttribute (field, typeof (FixedSizeAttribute));
        if (attr == null)
            Debug.LogError ("FixedSizeAttribute属性が割り当てられていません！ : " + field.Name);
        var fs = (FixedSizeAttribute)attr;
        return fs.length;
    }

    private static void WriteFieldValueBytes<T> (MemoryStream stream, T target, FieldInfo field)
    {
        using (var stream2 = new MemoryStream())
        {
            var bytes = GetFieldValueBytes (target, field);
            int field_size = GetFixedSize (field);

            // The new array starts as zeros, so shorter values get zero padding and longer ones
            // are cut to field_size. The string "ab" in an 8-byte field becomes 61 00 62 00 00 00
            // 00 00.
            var fixed_bytes = new byte[field_size];
            for (int i = 0; i < field_size && i < bytes.Length; i++)
                fixed_bytes[i] = bytes[i];
            stream2.Write (fixed_bytes, 0, fixed_bytes.Length);

            while (stream2.Length < field_size)
            {
                stream2.WriteByte (0xFF);
            }

            stream.Write (stream2.ToArray (), 0, (int)stream2.Length);
        }
    }

    private static byte[] GetFieldValueBytes<T> (T target, FieldInfo field)
    {
        var type = field.FieldType;
        var value = field.GetValue (target);

        if (type == typeof (string)) return Encoding.Unicode.GetBytes ((string) value);

        if (type == typeof (bool)) return BitConverter.GetBytes ((bool) value);
        if (type == typeof (char)) return BitConverter.GetBytes ((char) value);

        if (type == typeof (int)) return BitConverter.GetBytes ((int) value);
        if (type == typeof (uint)) return BitConverter.GetBytes ((uint) value);

        if (type == typeof (short)) return BitConverter.GetBytes ((short) value);
        if (type == typeof (ushort)) return BitConverter.GetBytes ((ushort) value);

        if (type == typeof (long)) return BitConverter.GetBytes ((long) value);
        if (type == typeof (ulong)) return BitConverter.GetBytes ((ulong) value);

        if (type == typeof (float)) return BitConverter.GetBytes ((float) value);
        if (type == typeof (double)) return BitConverter.GetBytes ((double) value);

        // Types not listed produce no bytes, so their block is written as all zeros.
        return new byte[0];
    }

    private static object ToValue<T> (byte[] data, FieldInfo field) 
    {
        var type = field.FieldType;
        
        // Trailing zero bytes count as padding. For 61 00 62 00 00 00 00 00, the last non-zero
        // byte is at index 2, which is even, so bytes 0 to 3 remain and decode to "ab".
        if (type == typeof (string)) 
        {
            var list = new List<byte>();
            list.AddRange (data);
            var index = list.FindLastIndex (b => b != 0);
            if (index > -1 && index < list.Count - 2) 
            {
                // Keeps bytes up to the end of the last non-zero byte's character. For a last
                // non-zero byte at index 4, this keeps bytes 0 to 5.
                index = (index % 2 == 1)? index+1 : index+2;
                list.RemoveRange (index, list.Count - index);
                return Encoding.Unicode.GetString (list.ToArray ());
            } 
            else { return Encoding.Unicode.GetString (new byte[0]); }
        } 
        
        if (type == typeof (bool)) return BitConverter.ToBoolean (data, 0);
        if (type == typeof (char)) return BitConverter.ToChar (data, 0);

        if (type == typeof (int)) return BitConverter.ToInt32 (data, 0);
        if (type == typeof (uint)) return BitConverter.ToUInt32 (data, 0);

        if (type == typeof (short)) return BitConverter.ToInt16 (data, 0);
        if (type == typeof (ushort)) return BitConverter.ToUInt16 (data, 0);

        if (type == typeof (long)) return BitConverter.ToInt64 (data, 0);
        if (type == typeof (ulong)) return BitConverter.ToUInt64 (data, 0);

        if (type == typeof (float)) return BitConverter.ToSingle (data, 0);
        if (type == typeof (double)) return BitConverter.ToDouble (data, 0);

        // Types not listed read back as null.
        return null;
    }
}
