using System.IO;
using System.Text;

namespace TextCompare
{
    /// <summary>
    /// Names a file's encoding as its byte order mark tells it, or the system's default encoding
    /// for a file that has none.
    /// </summary>
    public static class EncodingDetector
    {
        public static string DetectEncoding(string path)
        {
            using (StreamReader reader = new StreamReader(path, Encoding.Default, true))
            {
                // The byte order mark is read with the first character.
                reader.Peek();
                return reader.CurrentEncoding.EncodingName;
            }
        }
    }
}
