/*
 * Wraps LitJson to convert between objects and JSON text, and reads and writes UTF-8 files. It
 * also saves to and loads from PlayerPrefs; when a key is missing, loading falls back to a
 * TextAsset from Resources. Mapping float or decimal members relies on the global conversions that
 * Init registers.
 */
namespace Academy.Common {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using LitJson;

	using Resources = UnityEngine.Resources;

	using PlayerPrefs = UnityEngine.PlayerPrefs;
	using TextAsset = UnityEngine.TextAsset;

	public class JsonControl {
		/* LitJson独自型の登録 */
		public static void Init() {
			// JSON numbers read as double fill float fields, and JSON strings fill decimal fields.
			// Floats are written out as doubles.
			LitJson.JsonMapper.RegisterImporter<double, float>(input => Convert.ToSingle(input));
			LitJson.JsonMapper.RegisterImporter<string, decimal>(input => Convert.ToDecimal(input));
			LitJson.JsonMapper.RegisterExporter<float>((o, writer) => writer.Write(Convert.ToDouble(o)));
		}

		/* 文字列からT型のオブジェクトにデシリアライズする */
		public static T ToObject<T>(string str) {
			return LitJson.JsonMapper.ToObject<T>(str);
		}

		/* オブジェクトから文字列にシリアライズする */
		public static string ToJson(object obj) {
			return LitJson.JsonMapper.ToJson(obj);
		}

		/* ファイルから読み込んでオブジェクトにデシリアライズする */
		public static T LoadObject<T>(string path) {
			// Reads path as UTF-8 text and deserializes it; file and parse errors reach the
			// caller.
			return ToObject<T>( LoadText(path) );
		}

		/* オブジェクトからJSON文字列に変換してファイルで書き出す */ 
		public static void WriteJson(object obj, string path) {
			WriteText( ToJson(obj), path );
		}

		//----------------
	
		/* ローカルに保存されたjsonデータの読み込み */
		public static List<JsonData> LoadJsonData( string path, string file_name ) {
			List<JsonData> json_data_list = new List<JsonData>();

			TextAsset prefab = Resources.Load( path ) as TextAsset;
			// The resource must exist even when a saved value is present, because prefab.text is
			// read before PlayerPrefs is checked.
			string base_string = PlayerPrefs.GetString( file_name, prefab.text );

			// Expects one JSON value per line. Empty lines and lines that are exactly "[" or "]"
			// are skipped, and every other line is parsed on its own.
			string[] json_data_sets = base_string.Replace( "\r\n", "\n" ).Split( '\n' );
			foreach( string json_data_set in json_data_sets ) {
				if ( string.IsNullOrEmpty( json_data_set ) || json_data_set == "[" || json_data_set == "]" ) { continue; }

				//  Deserialize
				JsonData json_data = LitJson.JsonMapper.ToObject( json_data_set );
				json_data_list.Add( json_data );
			}
			return json_data_list;
		}

		//----------------

		//  特定型の部分読み込み
		public static List<T> LoadJsonData<T>( string path, string file_name ) {
			TextAsset prefab = Resources.Load( path ) as TextAsset;
			string base_string = PlayerPrefs.GetString( file_name, prefab.text );

			//  Deserialize
			T[] json_datas = LitJson.JsonMapper.ToObject<T[]>( base_string );
			List<T> return_list = new List<T>();
			return_list.AddRange( json_datas );
			return return_list;
		}

		//----------------

		//  特定型のオブジェクト読み込み
		public static T LoadJsonDataObject<T>( string path, string file_name ) {
			TextAsset prefab = Resources.Load( path ) as TextAsset;
			string base_string = PlayerPrefs.GetString( file_name, prefab.text );

			T json_data = LitJson.JsonMapper.ToObject<T>( base_string );
			return json_data;
		}

		//----------------
		//  List型を保存
		public static void SaveJsonData<T>( List<T> list_data, string file_name ) {
			// Stored under file_name as a single-line array, and Save flushes it to storage right
			// away.
			string data = LitJson.JsonMapper.ToJson( list_data.ToArray() );
			PlayerPrefs.SetString( file_name, data );
			PlayerPrefs.Save();
		}

		//  特定型のオブジェクト保存
		public static void SaveJsonDataObject<T>( T list_data, string file_name ) {
			string data = LitJson.JsonMapper.ToJson( list_data );
			PlayerPrefs.SetString( file_name, data );
			PlayerPrefs.Save();
		}

		public static string LoadText( string path ) {	// ファイルの読み込み関数
			Encoding enc = Encoding.GetEncoding("UTF-8");
			StreamReader sr = new StreamReader( path, enc );
			string data = sr.ReadToEnd();
			sr.Close();

			return data;
		}

		public static void WriteText( string text, string path ) {
			Encoding enc = Encoding.GetEncoding("UTF-8");
			// Overwrites any existing file at path rather than appending to it.
			StreamWriter sw = new StreamWriter( path, false, enc );
			sw.Write( text );
			sw.Close(); // ファイルを閉じる
		}

	}
}
