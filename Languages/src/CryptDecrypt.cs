using System;
using System.Linq;
using System.Text;

// Including Namespaces that are used
using System.IO;
using System.Security.Cryptography;

namespace Languages
{
    class CryptDecrypt
    {

        // Key to encrypt & decrypt (defult value)
        private const string sSecretKey = "CHANGEME";

        // The function that encrypts the passed file
        public void EncryptFile(string sInputFilename, string sOutputFilename )
        {
            using (FileStream fsInput = new FileStream(sInputFilename,
            FileMode.Open,
            FileAccess.Read))
            using (FileStream fsEncrypted = new FileStream(sOutputFilename,FileMode.Create,FileAccess.Write))
            {
                       
                DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

                // A 64 bit key and IV is required for this provider.
                // Set secret key For DES algorithm.
                DES.Key = System.Text.Encoding.ASCII.GetBytes( sSecretKey );
                // Set initialization vector.
                DES.IV = System.Text.Encoding.ASCII.GetBytes( sSecretKey );

                // Create a DES encryptor from this instance
                ICryptoTransform desencrypt = DES.CreateEncryptor();

           
                // Create Crypto Stream that transforms a file stream using DES encryption
                CryptoStream cryptostream = new CryptoStream(fsEncrypted, desencrypt,CryptoStreamMode.Write);

                // Read the passed file and write the bytes to the crypto stream (that are transformed too)
                Byte[] bytarrinput = new byte[fsInput.Length];
                fsInput.Read(bytarrinput,0,bytarrinput.Length);
                cryptostream.Write(bytarrinput, 0, bytarrinput.Length);
                cryptostream.Close();
                // Close the passed file
                fsInput.Close();
                // Close the output file
                fsEncrypted.Close();
            }
        }

        // Function that decrypts the passed file and returns the data in a string
        public string DecryptFile(string sInputFilename)
        {
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            DES.Key = System.Text.Encoding.ASCII.GetBytes( sSecretKey );
            DES.IV = System.Text.Encoding.ASCII.GetBytes( sSecretKey );

            // A 64 bit key and IV is required for this provider.
            // Set secret key For DES algorithm.
            // Set initialization vector.

            // Create a file stream to read the encrypted file back.
             FileStream fsread = new FileStream(sInputFilename,
            FileMode.Open,
            FileAccess.Read);
            // Create a DES decryptor from this instance

            ICryptoTransform desdecrypt = DES.CreateDecryptor();

            // Create crypto stream set to read and do a 
            // DES decryption transform on incoming bytes.
            CryptoStream cryptostreamDecr = new CryptoStream(fsread,desdecrypt,CryptoStreamMode.Read);

            // Closing the reader closes the crypto stream and the file
            using (StreamReader reader = new StreamReader(cryptostreamDecr))
            {
                string  sContents = reader.ReadToEnd();
                return sContents;
            }
        }
    }
}
