/*
 * Round-trips config text through TripleDESEncryption: it is encrypted from a memory stream into a
 * temporary file, then decrypted back into a memory stream.
 */
using System.IO;
using System.Text;
using Xunit;

namespace VideoVBOXSetup.Tests
{
    public class TripleDESEncryptionTests
    {
        [Fact]
        public void CanCfgIsWrittenEncryptedAndReadsBack()
        {
            // As SaveDefaultConfigFiles writes CAN.CFG: the text in a memory stream, encrypted to the file.
            string text = "[CAN]\r\nbaud=500\r\n";
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".CFG");
            try
            {
                new TripleDESEncryption().Encrypt(new MemoryStream(Encoding.ASCII.GetBytes(text)), file);
                // The key name must not appear in the file's bytes, so the text was not stored in
                // plain form.
                Assert.DoesNotContain("baud", Encoding.ASCII.GetString(File.ReadAllBytes(file)));

                MemoryStream plain = new MemoryStream();
                new TripleDESEncryption().Decrypt(file, plain);
                // Decryption must restore the exact original text, line endings included.
                Assert.Equal(text, Encoding.ASCII.GetString(plain.ToArray()));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
