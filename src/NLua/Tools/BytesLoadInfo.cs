/*
 * Feeds a byte array one byte at a time to a Lua chunk loader, returning -1 once every byte has
 * been consumed.
 */
namespace NLua.Tools
{
	public class BytesLoadInfo : ILoadInfo
	{
		private byte[] Bytes;
		private int     Pos;

		public BytesLoadInfo(byte[] bytes)
		{
			this.Bytes = bytes;
			this.Pos = 0;
		}

		public int ReadByte()
		{
			if (Pos >= Bytes.Length)
			{
				return -1;
			}
			return (int)(Bytes[Pos++]);
		}

		public int PeekByte()
		{
			if (Pos >= Bytes.Length)
			{
				return -1;
			}
			// Unlike ReadByte, this leaves Pos unchanged, so the next ReadByte returns the same
			// byte.
			return (int)(Bytes[Pos]);
		}
	}
}
