/*
 * Checks that DetectEncoding names a UTF-16 file with a byte order mark differently from unmarked
 * UTF-8 files, and names all unmarked files alike. Each test instance gets its own temporary
 * folder, which is deleted recursively on dispose.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace TextCompare.Tests
{
    public sealed class EncodingDetectorTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheByteOrderMarkDecidesTheName()
        {
            string utf16 = Path.Combine(_folder, "utf16.txt");
            string plain1 = Path.Combine(_folder, "plain1.txt");
            string plain2 = Path.Combine(_folder, "plain2.txt");
            File.WriteAllText(utf16, "alpha\nbeta\n", Encoding.Unicode);
            File.WriteAllText(plain1, "alpha\nbeta\n", new UTF8Encoding(false));
            File.WriteAllText(plain2, "gamma\n", new UTF8Encoding(false));

            Assert.NotEqual(EncodingDetector.DetectEncoding(utf16), EncodingDetector.DetectEncoding(plain1));
            // Without a mark, the reader keeps Encoding.Default, so the different text in these
            // two files does not change the name.
            Assert.Equal(EncodingDetector.DetectEncoding(plain1), EncodingDetector.DetectEncoding(plain2));
        }
    }
}
