/*
 * Converts between strings and UTF-8 bytes; FromBytes decodes only count bytes beginning at start.
 */
using System.Text;

namespace CyviVex.Common
{
	public static class StringConvert
	{
		public static byte[] ToBytes( string str )
		{
			return Encoding.UTF8.GetBytes( str );
		}

		public static string FromBytes( byte[] bytes, int start, int count )
		{
			return Encoding.UTF8.GetString( bytes, start, count );
		}
	}
}
