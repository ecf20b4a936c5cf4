/*
 * Encrypts and decrypts short strings with TripleDES under the application's fixed key and
 * exchanges the ciphertext as Base64. It also strips text down to letters, digits, dots and
 * underscores. Any failure in either direction returns an empty string instead of throwing.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ixsaNex.Licensing
{

    internal class ValidationCode
    {
        public static String Encrypt(String toEncrypt, bool useHashing)
        {
            try
            {
                byte[] keyArray;
                byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
                String key = ixsaNex.Pridabex.Biz.Consts.KEY;
                // With hashing, MD5 turns the key text into 16 bytes, which is a valid two-key
                // TripleDES length. Without hashing, the UTF-8 key bytes must already be 16 or 24
                // long, or setting Key throws and the method returns empty.
                if (useHashing)
                {
                    var hash = new MD5CryptoServiceProvider();
                    keyArray = hash.ComputeHash(Encoding.UTF8.GetBytes(key));
                    hash.Clear();
                }
                else
                {
                    keyArray = Encoding.UTF8.GetBytes(key);
                }

                var tdes = new TripleDESCryptoServiceProvider() { Key = keyArray, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
                byte[] result = tdes.CreateEncryptor().TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();
                // Even empty input produces output: PKCS7 pads it to one 8-byte block, which is 12
                // Base64 characters.
                return Convert.ToBase64String(result, 0, result.Length);
            }
            catch (Exception)
            {

                return string.Empty;

            }

        }

        public static String Decrypt(String cipherString, bool useHashing)
        {
            String result;
            try
            {
                byte[] keyArray;
                // Text that is not valid Base64 throws here and ends in the empty-string return.
                byte[] toEncryptArray = Convert.FromBase64String(cipherString);
                String key = ixsaNex.Pridabex.Biz.Consts.KEY;
                // The useHashing value must match the one used in Encrypt, because the two choices
                // give different keys.
                if (useHashing)
                {
                    var hash = new MD5CryptoServiceProvider();
                    keyArray = hash.ComputeHash(Encoding.UTF8.GetBytes(key));
                    hash.Clear();
                }
                else
                {
                    keyArray = Encoding.UTF8.GetBytes(key);
                }

                var tdes = new TripleDESCryptoServiceProvider() { Key = keyArray, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
                byte[] _result = tdes.CreateDecryptor().TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();
                result = Encoding.UTF8.GetString(_result);
                return result;
            }
            catch (Exception)
            {
                return string.Empty;

            }
        }

        public static string RemoveSpecialChars(String input)
        {
            // Keeps only ASCII letters, digits, dots and underscores, so "AB-12 c.d" becomes
            // "AB12c.d".
            string pattern = @"[^0-9a-zA-Z\._]";
            string replacement = "";
            return Regex.Replace(input, pattern, replacement);
        }
    }
}
