/*
 * Converts between strings and UTF-8 bytes, the one encoding every pipe class here uses in both
 * directions.
 */
using System.Text;

namespace CyviVex.NamedPipes
{
    public static class StringConvert
    {
        public static byte[] ToBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        public static string FromBytes(byte[] bytes, int start, int count)
        {
            return Encoding.UTF8.GetString(bytes, start, count);
        }
    }
}
