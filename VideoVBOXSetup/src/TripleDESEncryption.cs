/*
 * Encrypts and decrypts files or in-memory data with Triple DES through a CryptoStream, feeding it
 * 100 bytes at a time. Each public overload opens the file streams it needs and passes them to
 * EncryptData or DecryptData. The overloads without a key and IV get them from CreateKeyAndIV, so
 * output from a two-argument Encrypt reads back through a two-argument Decrypt. Outputs are opened
 * with OpenOrCreate and then truncated to zero, so a shorter result never leaves old bytes behind.
 * Decryption gathers the plain text in memory and copies it out only after the final block
 * succeeds.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace VideoVBOXSetup
{
    public class TripleDESEncryption
    {
        /// <summary>
        /// Encrypt a file from a MemoryStream, writing to an Outputted file
        /// using the user specified Key and IV.
        /// </summary>
        /// <param name="fin">Contains the inputted memory stream</param>
        /// <param name="outName">Name of the file outputted</param>
        /// <param name="tdesKey">Encryption Key</param>
        /// <param name="tdesIV">Initialisation Vector</param>
        public void Encrypt(MemoryStream fin, String outName, Byte[] tdesKey, Byte[] tdesIV)
        {
            // File streams:
            using (FileStream fout = new FileStream(outName, FileMode.OpenOrCreate, FileAccess.Write))
            {
                // Encrypt the input file:

                EncryptData(fin, fout, tdesKey, tdesIV);
            }
        }

        /// <summary>
        /// Encrypts a file from a memoryStream to an outputted file
        /// </summary>
        /// <param name="fin"></param>
        /// <param name="outName"></param>
        public void Encrypt(MemoryStream fin, String outName)
        {
            // Both arrays start null and are replaced by CreateKeyAndIV, which always returns the
            // same pair; the two-argument Decrypt overloads use that same pair.
            Byte[] tdesKey = null;
            Byte[] tdesIV = null;
            CreateKeyAndIV(ref tdesKey, ref tdesIV);

            Encrypt(fin, outName, tdesKey, tdesIV);
            
        }

        /// <summary>
        /// Encrypt a file from an inputted file, writing to an Outputted file
        /// using the user specified Key and IV.
        /// </summary>
        /// <param name="inName">Input file name</param>
        /// <param name="outName">Name of the file outputted</param>
        /// <param name="tdesKey">Encryption Key</param>
        /// <param name="tdesIV">Initialisation Vector</param>
        public void Encrypt(String inName, String outName, Byte[] tdesKey, Byte[] tdesIV)
        {

            // File streams:
            using (FileStream fin = new FileStream(inName, FileMode.Open, FileAccess.Read), fout = new FileStream(outName, FileMode.OpenOrCreate, FileAccess.Write))
            {
                // Encrypt the input file:

                EncryptData(fin, fout, tdesKey, tdesIV);
            }
        }

        /// <summary>
        /// Encrypts a file from the inputted file to the specified file out
        /// </summary>
        /// <param name="inName"></param>
        /// <param name="outName"></param>
        public void Encrypt(String inName, String outName)
        {
            // Same fixed pair as the MemoryStream overload, so files written here decrypt with
            // either two-argument Decrypt.
            Byte[] tdesKey = null;
            Byte[] tdesIV = null;
            CreateKeyAndIV(ref tdesKey, ref tdesIV);

            Encrypt(inName, outName, tdesKey, tdesIV);
            
        }

        /// <summary>
        /// Encrypts the input file using the functionality of the Cryptographic Stream
        /// </summary>
        /// <param name="fin">Stream of the inputted (unencrypted) file.</param>
        /// <param name="fout">FileStream pointer to the outputted (encrypted) file</param>
        /// <param name="tdesKey">3DES Key used to encrypt the file</param>
        /// <param name="tdesIV">Initialisation Vector</param>
        private void EncryptData(Stream fin, FileStream fout, byte[] tdesKey, byte[] tdesIV)
        {
            // Set the length of the output file to zero, since we will start adding data as soon as we open the stream as opposed to at the end.
            fout.SetLength(0);

            // Chunk of inputted data to be encrypted - 100 bytes full length.
            Byte[] bin = new Byte[100];
            // rdlen counts the bytes fed to the cipher and is compared with the input's Length,
            // which is read once here, so the input is expected to start at position 0. A 250-byte
            // input, for example, is read as 100, 100 and 50 bytes.
            long rdlen = 0;					// Total bytes read from input
            long totlen = fin.Length;		// Total length of input file

            // Read in the input file
            int len;

            // Create a 3DES service provider class to manage the encryption of the data.
            TripleDESCryptoServiceProvider tdesSP = new TripleDESCryptoServiceProvider();

            // Initialise the cryptography stream - writting to the output file in cipher text format
            ICryptoTransform transform = tdesSP.CreateEncryptor(tdesKey, tdesIV);
            // Cipher text goes straight into fout as whole blocks form. Disposing this
            // CryptoStream later also closes fout, and the caller's using block then disposes it
            // again without effect.
            CryptoStream encStream = new CryptoStream(fout, transform, CryptoStreamMode.Write);

            // Whilst we are yet to encrypt the entire inputted dataset, continue to read, encrypt then 
            // write to the outputted stream.
            try
            {
                // An empty input skips the loop; FlushFinalBlock still writes one 8-byte padding
                // block under the default PKCS7 padding. A 250-byte input likewise comes out as
                // 256 bytes.
                while (rdlen < totlen)
                {
                    // Read can return fewer than 100 bytes, so only len bytes are passed to the
                    // cipher.
                    len = fin.Read(bin, 0, 100);
                    encStream.Write(bin, 0, len);
                    rdlen = rdlen + len;
                }

                // Finished the encryption process, flush the cryptogtaphy stream
                // and then close the data inputted files.
                encStream.FlushFinalBlock();
            }
            finally
            {
                // Runs even when a read or write throws, so the stream, the transform and the
                // provider are always disposed.
                if (encStream != null)
                    encStream.Dispose(); 
                transform.Dispose();
                tdesSP.Dispose();
            }
        }

        /// <summary>
        /// Decrypts into the caller's MemoryStream. DecryptData first empties it, discarding its
        /// prior contents, and leaves its position at the end, so the caller has to seek back to 0
        /// before reading.
        /// </summary>
        public void Decrypt(String inName, MemoryStream fout, Byte[] tdesKey, Byte[] tdesIV)
        {
            // Decrypt the input file:
            using (FileStream fin = new FileStream(inName, FileMode.Open, FileAccess.Read))
            {
                DecryptData(fin, fout, tdesKey, tdesIV);
            }
        }

        /// <summary>
        /// Uses the fixed pair from CreateKeyAndIV, matching the two-argument Encrypt overloads.
        /// </summary>
        public void Decrypt(String inName, MemoryStream fout)
        {
            Byte[] tdesKey = null;
            Byte[] tdesIV = null;
            CreateKeyAndIV(ref tdesKey, ref tdesIV);

            // Decrypt the input file:
            using (FileStream fin = new FileStream(inName, FileMode.Open, FileAccess.Read))
            {
                DecryptData(fin, fout, tdesKey, tdesIV);
            }
        }

        /// <summary>
        /// The output file is truncated by DecryptData before any plain text is written.
        /// </summary>
        public void Decrypt(String inName, String outName, Byte[] tdesKey, Byte[] tdesIV)
        {
            // File streams
            using (FileStream fin = new FileStream(inName, FileMode.Open, FileAccess.Read), fout = new FileStream(outName, FileMode.OpenOrCreate, FileAccess.Write))
            {
                // Decrypt the input file:
                DecryptData(fin, fout, tdesKey, tdesIV);
            }
        }

        /// <summary>
        /// Reads back files written by the two-argument Encrypt overloads, since both sides use the
        /// same fixed pair.
        /// </summary>
        public void Decrypt(String inName, String outName)
        {
            Byte[] tdesKey = null;
            Byte[] tdesIV = null;
            CreateKeyAndIV(ref tdesKey, ref tdesIV);

            // File streams
            using (FileStream fin = new FileStream(inName, FileMode.Open, FileAccess.Read), fout = new FileStream(outName, FileMode.OpenOrCreate, FileAccess.Write))
            {
                // Decrypt the input file:
                DecryptData(fin, fout, tdesKey, tdesIV);
            }
        }

        /// <summary>
        /// Decrypt the input file using the functionality of the CryptoStream
        /// </summary>
        /// <param name="fin">FileStream pointing to inputted data file</param>
        /// <param name="fout">FileStream pointer to the outputted data file</param>
        /// <param name="tdesKey">3DES Key used to decrypt the data</param>
        /// <param name="tdesIV">Initialisation Vector</param>
        private void DecryptData(Stream fin, Stream fout, byte[] tdesKey, byte[] tdesIV)
        {
            // Set the length of the output file to zero, since we will start adding data as soon as we open the stream as opposed to at the end.
            fout.SetLength(0);

            // Plain text collects in this buffer instead of fout, so fout receives nothing unless
            // FlushFinalBlock succeeds. A wrong key or damaged input usually fails padding there
            // with a CryptographicException, which leaves fout at zero length.
            using (MemoryStream ms = new MemoryStream())
            {
                // Chunk of inputted data to be decrypted - 100 bytes full length.
                Byte[] bin = new Byte[100];
                long rdlen = 0;				// Total bytes read from input
                long totlen = fin.Length;	// Total length of input file
                int len;

                // Create a 3DES service provider class to manage the decryption of the data.
                TripleDESCryptoServiceProvider tdesSP = new TripleDESCryptoServiceProvider();

                // Initialise the cryptography stream - writting to a memory stream in plain text format
                ICryptoTransform transform = tdesSP.CreateDecryptor(tdesKey, tdesIV);
                // Unlike encryption, disposing this CryptoStream closes only ms, so fout stays
                // open for the caller.
                CryptoStream encStream = new CryptoStream(ms, transform, CryptoStreamMode.Write);

                // Whilst we are yet to decrypt the entire inputted dataset, continue to read, decrypt then 
                // write to the memory stream.
                try
                {
                    while (rdlen < totlen)
                    {
                        len = fin.Read(bin, 0, 100);
                        encStream.Write(bin, 0, len);
                        // The same chunked loop as in encryption; cipher input that is not a whole
                        // number of 8-byte blocks fails at FlushFinalBlock.
                        rdlen = rdlen + len;
                    }

                    // Finished the decryption process, flush the cryptogtaphy stream
                    // and then copy the decrypted data to the output stream.
                    encStream.FlushFinalBlock();
                    // WriteTo copies the whole buffer whatever ms's position is, and leaves fout
                    // positioned after the copied data.
                    ms.WriteTo(fout);
                }
                finally
                {
                    if (encStream != null)
                        encStream.Dispose(); 
                    transform.Dispose();
                    tdesSP.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates the byte array required to parse the encryption key to the encryption function
        /// </summary>
        /// <param name="tdesKey">Return: 3DES Key to be used</param>
        /// <param name="tdesIV">Return: Initialisation Vector to be used in the encryption method</param>
        private void CreateKeyAndIV(ref Byte[] tdesKey, ref Byte[] tdesIV)
        {
            // Create a triple DES algorithm using .NET
            TripleDES tdesAlg = TripleDES.Create();

            // Set the key to be used - we need to have a defined key so that both the encryption
            // and decryption functions can generate the byte array structure required to use the
            // key in either function call.
            // Placeholder key and IV; replace with the real values.
            tdesKey = new Byte[24] {
                (byte)1, (byte)2, (byte)3, (byte)4,
                (byte)5, (byte)6, (byte)7, (byte)8,
                (byte)9, (byte)10, (byte)11, (byte)12, 
                (byte)13, (byte)14, (byte)15, (byte)16, 
                (byte)17, (byte)18, (byte)19, (byte)20, 
                (byte)21, (byte)22, (byte)23, (byte)24 };
            // The key is 24 bytes and the IV 8 bytes, one Triple DES block. Every call returns the
            // same arrays, which is what lets the two-argument overloads read each other's output.
            tdesIV = new Byte[8] { (byte)1, (byte)2, (byte)3, (byte)4, (byte)5, (byte)6, (byte)7, (byte)8 };


        }
    }

}
