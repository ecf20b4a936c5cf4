/*
 * Checks product keys. A key passes when its last 16 characters equal an MD5 hash of a seed mapped
 * onto the key alphabet; its first 9 characters are taken from the key itself.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ixsaNex.Licensing
{
    public static class CDKeyManager
    {
        public static string SEED_COMMON = ixsaNex.Pridabex.Biz.Consts.SEED;

        public static byte[] ConvertToByteArray(String cadena)
        {
            byte[] bytes = new byte[cadena.Length];
            for (int i = 0; i < cadena.Length; i++)
            {
                // Each char is cast to a byte, which keeps only its low 8 bits.
                bytes[i] = (byte)cadena[i];
            }
            return bytes;
        }


        public static String ConvertToString(byte[] bytes)
        {
            String cadena = "";
            int pos;
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each hash byte picks a key character by its value mod 32: byte 200 gives index
                // 8, which is "8", and byte 42 gives index 10, which is "A".
                pos = Convert.ToInt32(bytes[i]) % 32;
                cadena += CDKey.VALID_CHAR.Substring(pos, 1);
            }

            return cadena;
        }

        public static bool nuevaLicencia = false;


        public static bool Validate(CDKey cdkey)
        {
            // This form passes SEED_COMMON and the other form appends SEED_COMMON again, so the
            // text that is hashed is SEED_COMMON twice.
            return Validate(cdkey, SEED_COMMON);
        }

        public static bool Validate(CDKey cdkey, String seed)
        {
            seed += SEED_COMMON;

            string validacion;
            String parte;
            String cadenaMD5;
            byte[] myBinaryData;
            MD5 miMD5;
            byte[] salidaMD5;

            //Extraigo los 9 primeros caracteres (MD5)
            String cdkeyOriginal = cdkey.Part1 + cdkey.Part2 + cdkey.Part3 + cdkey.Part4 + cdkey.Part5;
            // These 9 characters are copied unchanged into the expected value. The result
            // therefore depends on the other 16 characters, one for each of the 16 MD5 bytes.
            parte = cdkeyOriginal.Substring(0, 9);
            //Creo la validacion  9 caracteres MD5 + 16 caracteres de  Semilla MD5
            myBinaryData = System.Text.Encoding.Unicode.GetBytes(seed);
            miMD5 = new MD5CryptoServiceProvider();
            salidaMD5 = miMD5.ComputeHash(myBinaryData);
            cadenaMD5 = parte + CDKeyManager.ConvertToString(salidaMD5);

            validacion = cadenaMD5;

            //Comparo
            if (cdkeyOriginal == validacion)
            {
                return true;
            }
            else
            {
                return false;
            }

        }




    }
}
