namespace Academy
{
	///<summary>背景カメラ</summary>
	public class BackGroundCameraGL
	{
		///<summary>パネルの深度</summary>
		public enum Depth
		{
			///<summary>深度 500 のポップアップのすぐ下 (他の呼び出しも 500 のポップアップには 499 の背景を敷く)</summary>
			kWebviewInfoWindow = 499,
		}
	}
}
