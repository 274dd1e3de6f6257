/*
 * Provides static helpers that hash text with MD5 or SHA-1/256/384/512 and encrypt or decrypt it
 * with DES. DESEncrypt and DESDecrypt use the key and IV that the static constructor sets once.
 * They write Base64 and read Base64, and together form a matching pair. Encrypt and Decrypt form a
 * second pair: they take the key from the caller, use it as the IV too, and exchange uppercase
 * hex. The hash methods differ only in the algorithm and in how they turn the digest bytes into
 * text.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Linq;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 负责进行String的MD5、SHA散列以及Des加密的类
    /// </summary>
    public class Encryption
    {
        /// <summary>
        /// Key shared by DESEncrypt and DESDecrypt. DES accepts only an 8-byte key, so the string
        /// it comes from must give 8 ASCII bytes or CreateEncryptor and CreateDecryptor throw.
        /// </summary>
        private static byte[] desKey;
        /// <summary>
        /// IV paired with desKey. The same key and IV serve every call, so equal plaintexts always
        /// give equal ciphertexts.
        /// </summary>
        private static byte[] desIV;

        /// <summary>
        /// Runs once, before the first use of any member, so both DES methods always find the
        /// fields set. ASCII encoding turns each character into one byte.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Encryption()
        {
            desKey = Encoding.ASCII.GetBytes("<DESKEY>");
            desIV = Encoding.ASCII.GetBytes("<DES_IV>");
        }


        #region MD5加密

        /// <summary>
        /// 给定字符串的MD5散列码
        /// </summary>
        /// <param name="myString">字符串</param>
        /// <returns></returns>
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMD5(string myString)
        {
            
            MD5 md5;
            byte[] bytes, outStr;
            string returnStr;
            int i;
            
                // A null myString makes GetBytes throw. Each digest byte is appended with the "x"
                // format, which is lowercase and unpadded: byte 5 gives "5" and byte 171 gives
                // "ab". The 16-byte digest therefore becomes a string of 16 to 32 characters.
                returnStr = "";
                i = 0;
                bytes = Encoding.UTF8.GetBytes(myString);
                md5 = new MD5CryptoServiceProvider();
                outStr = md5.ComputeHash(bytes);
                for (; i < outStr.Length; i++)
                {
                    returnStr += outStr[i].ToString("x");
                }
                return returnStr;
        }

        /// <summary>
        /// 给定字符串的MD5散列码(16位大写)
        /// </summary>
        /// <param name="password">明文</param>
        /// <returns></returns>
        /// 

        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encrypt16Bit(string password)
        {
            
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // BitConverter.ToString renders bytes 4 to 11 of the 16-byte digest as uppercase pairs
            // joined by dashes. Removing the dashes leaves 16 hex characters, the middle half of
            // the full hex hash.
            string result = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(password)), 4, 8);
            result = result.Replace("-", "");
            return result;
        }

        /// <summary>
        /// 给定字符串的MD5散列码(32位大写)
        /// </summary>
        /// <param name="password">明文</param>
        /// <returns></returns>
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encrypt32Bit(string password)
        {
            
            MD5 md5 = MD5.Create();
            byte[] bytResult = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
            var strResult = "";
            for (var i = 0; i < bytResult.Length; i++)
            {
                // Uppercase "X" with no padding, so, as in GetMD5, a byte below 16 adds one
                // character instead of two.
                strResult += bytResult[i].ToString("X");
            }
            return strResult;
        }

        /// <summary>
        /// 给定字符串的MD5散列码(Base64编码)
        /// </summary>
        /// <param name="password">明文</param>
        /// <returns></returns>
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encrypt64Bit(string password)
        {
            
            MD5 md5 = MD5.Create();
            byte[] temp = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
            // A 16-byte digest always encodes to 24 Base64 characters, the last two being "="
            // padding.
            return Convert.ToBase64String(temp);
        }
        #endregion

        #region DES加密

        /// <summary>  
        /// DES加密
        /// </summary>  
        /// <param name="inputString">加密源</param>  
        /// <returns></returns>  
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DESEncrypt(string inputString)
        {
            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamWriter sw = null;
            try
            {
                // The provider's default CBC mode and PKCS7 padding make the output a whole number
                // of 8-byte blocks.
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                ms = new MemoryStream();
                cs = new CryptoStream(ms, des.CreateEncryptor(desKey, desIV),
                    CryptoStreamMode.Write);
                // StreamWriter encodes the text as UTF-8 without a byte order mark, and the
                // StreamReader in DESDecrypt reads it back that way.
                sw = new StreamWriter(cs);
                sw.Write(inputString);
                // Flush first moves the buffered characters into the crypto stream; only then does
                // FlushFinalBlock pad and encrypt the last block. In the other order the buffered
                // text would not be encrypted.
                sw.Flush();
                cs.FlushFinalBlock();
                // GetBuffer returns the stream's whole internal array, which can be longer than
                // the data, so only the first ms.Length bytes are encoded. The string is built
                // before the finally block closes ms.
                return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
            }
            finally
            {
                // Closing the writer also closes the streams beneath it, so the later Close calls
                // act on closed streams. The null checks cover a constructor that threw before sw
                // or cs was assigned.
                if (sw != null)
                    sw.Close();
                if (cs != null)
                    cs.Close();
                if (ms != null)
                    ms.Close();
            } 
        }

        /// <summary>  
        /// DES解密
        /// </summary>  
        /// <param name="inputString">解密源</param>  
        /// <returns></returns>  
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DESDecrypt(string inputString)
        {
            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamReader sr = null;
            try
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Invalid Base64 throws FormatException here. A wrong key or damaged ciphertext
                // throws when ReadToEnd reaches the padding check. Nothing is caught, so these
                // exceptions reach the caller.
                ms = new MemoryStream(Convert.FromBase64String(inputString));
                cs = new CryptoStream(ms, des.CreateDecryptor(desKey, desIV),
                    CryptoStreamMode.Read);
                sr = new StreamReader(cs);
                return sr.ReadToEnd();
            }
            finally
            {
                // Same closing order as DESEncrypt: the reader closes the crypto stream and the
                // memory stream under it.
                if (sr != null)
                    sr.Close();
                if (cs != null)
                    cs.Close();
                if (ms != null)
                    ms.Close();
            }
        }


        /// <summary>
        /// 加密字符串
        /// </summary>
        /// <param name="pToEncrypt">待加密字符串</param>
        /// <param name="sKey">密钥</param>
        /// <returns></returns>
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encrypt(string pToEncrypt, string sKey)
        {
            // Any exception in this block, such as a null argument or a key whose ASCII bytes are
            // not the 8 that DES needs, becomes an empty string through the catch.
            try
            {
               
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray;

                //把字符串放到byte数组中
                inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);

                //建立加密对象的密钥和偏移量
                des.Key = Encoding.ASCII.GetBytes(sKey);
                // The IV is the same bytes as the key, so the single sKey string sets both.
                des.IV = Encoding.ASCII.GetBytes(sKey);

                MemoryStream ms = new MemoryStream();
                // CreateEncryptor with no arguments uses the Key and IV assigned just above.
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);

                //Write  the  byte  array  into  the  crypto  stream
                //(It  will  end  up  in  the  memory  stream)
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // PKCS7 padding always adds at least one byte: 5 UTF-8 bytes become one 8-byte
                // block, while exactly 8 bytes become two blocks.
                cs.FlushFinalBlock();

                //Get  the  data  back  from  the  memory  stream,  and  into  a  string
                StringBuilder ret = new StringBuilder();
                byte[] b = ms.ToArray();
                foreach (byte bi in b)
                {
                    // X2 writes each byte as two uppercase hex digits, so byte 10 becomes "0A".
                    // The output is therefore twice the ciphertext length, for example 16
                    // characters for one block, and this is the form Decrypt parses.
                    ret.AppendFormat("{0:X2}", bi);
                }
                return ret.ToString();
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// 解密字符串
        /// </summary>
        /// <param name="pToDecrypt">待解密字符串</param>
        /// <param name="sKey">密钥</param>
        /// <returns></returns>
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Decrypt(string pToDecrypt, string sKey)
        {
            try
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // The hex text is read as two characters per byte. With an odd length, the integer
                // division drops the last character.
                byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
                
               
                for (int x = 0; x < pToDecrypt.Length / 2; x++)
                {
                    // Convert.ToInt32 with base 16 accepts upper or lower case, so "0A" gives 10.
                    // A pair that is not hex throws, and the catch then returns an empty string.
                    int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                    inputByteArray[x] = (byte) i;
                }
                

                //建立加密对象的密钥和偏移量，此值重要，不能修改
                des.Key = Encoding.ASCII.GetBytes(sKey);
                // Key and IV both come from sKey, so decryption succeeds only with the same string
                // that Encrypt was given.
                des.IV = Encoding.ASCII.GetBytes(sKey);
                MemoryStream ms = new MemoryStream();
                // The decryptor runs in write mode, so the plaintext collects in ms.
                // FlushFinalBlock checks and strips the PKCS7 padding, which is where a wrong key
                // usually fails.
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);

                //Flush the data through the crypto stream into the memory stream
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();

                //Get the decrypted data back from the memory stream
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch
            {
                // The same empty string is returned for a failure and for a ciphertext whose
                // plaintext was empty.
                return "";
            }
        }

        #endregion

        #region SHA加密

        #region SHA1

        /// <summary>
        /// 获取字符串的SHA1
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SHA_1(string str)
        {
            
            SHA1CryptoServiceProvider sha1;
            byte[] byteArray, mByte;
            int i;
            long value;
            string result, str1;
            char ch;
            bool IsBigEnough;
          
         
                result = "";
                i = 0;
                // A null str throws here, and nothing in this method catches it.
                byteArray = Encoding.UTF8.GetBytes(str);
                sha1 = new SHA1CryptoServiceProvider();
                mByte = sha1.ComputeHash(byteArray);
                // SHA-1 produces 20 bytes, so the result is always 40 uppercase characters, two
                // per byte.
                for (; i < mByte.Count(); i++)
                {
                    str1 = "";
                    // Each byte is split into its high nibble (byte / 16) and its low nibble (byte
                    // % 16). Values above 9 map to 'A' to 'F' by adding to 65, the code of 'A';
                    // the rest map to '0' to '9' by adding to 48. Byte 175 gives 10 and 15, so
                    // "AF".
                    value = mByte[i] / 16;
                    IsBigEnough = value > 9;
                    str1 = IsBigEnough ? ((char)(value - 10 + 65)).ToString() : ((char)(value + 48)).ToString();
                    value = mByte[i] % 16;
                    IsBigEnough = value > 9;
                    ch = IsBigEnough ? (char)(value - 10 + 65) : (char)(value + 48);
                    str1 += ch.ToString();
                    result += str1;
                }
                // Clear releases the provider's resources once the digest has been turned into
                // text.
                sha1.Clear();
                return result;
        }
        #endregion

        #region SHA256

        /// <summary>
        /// 获取字符串的SHA256散列码
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SHA_256(string str)
        {
            
            SHA256CryptoServiceProvider sha256;
            byte[] byteArray, mByte;
            int i;
            long value;
            string result, str1;
            char ch;
            bool IsBigEnough;
         
                result = "";
                i = 0;
                byteArray = Encoding.UTF8.GetBytes(str);
                sha256 = new SHA256CryptoServiceProvider();
                mByte = sha256.ComputeHash(byteArray);
                // Same per-byte conversion as SHA_1. The 32-byte digest yields 64 uppercase
                // characters, and byte 9 gives "09" because both nibbles are always written.
                for (; i < mByte.Count(); i++)
                {
                    str1 = "";
                    value = mByte[i] / 16;
                    IsBigEnough = value > 9;
                    str1 = IsBigEnough ? ((char)(value - 10 + 65)).ToString() : ((char)(value + 48)).ToString();
                    value = mByte[i] % 16;
                    IsBigEnough = value > 9;
                    ch = IsBigEnough ? (char)(value - 10 + 65) : (char)(value + 48);
                    str1 += ch.ToString();
                    result += str1;
                }
                // Releases the provider after the loop, as in SHA_1.
                sha256.Clear();
                return result;
        }
        #endregion

        #region SHA384

        /// <summary>
        /// 获取字符串的SHA384散列码
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SHA_384(string str)
        {

            SHA384CryptoServiceProvider sha384;
            byte[] byteArray, mByte;
            int i;
            long value;
            string result, str1;
            char ch;
            bool IsBigEnough;
          
                result = "";
                i = 0;
                byteArray = Encoding.UTF8.GetBytes(str);
                sha384 = new SHA384CryptoServiceProvider();
                mByte = sha384.ComputeHash(byteArray);
                // Same nibble conversion as SHA_1; the 48-byte digest gives 96 uppercase
                // characters.
                for (; i < mByte.Count(); i++)
                {
                    str1 = "";
                    value = mByte[i] / 16;
                    IsBigEnough = value > 9;
                    str1 = IsBigEnough ? ((char)(value - 10 + 65)).ToString() : ((char)(value + 48)).ToString();
                    value = mByte[i] % 16;
                    IsBigEnough = value > 9;
                    ch = IsBigEnough ? (char)(value - 10 + 65) : (char)(value + 48);
                    str1 += ch.ToString();
                    result += str1;
                }
                sha384.Clear();
                return result;
        }
        #endregion

        #region SHA512

        /// <summary>
        /// 获取字符串的SHA512散列码
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        /// 
        [Obfuscation(Feature = "renaming")]
        [Obfuscation(Feature = "controlflow")]                                                                      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SHA_512(string str)
        {
            
            SHA512CryptoServiceProvider sha512;
            byte[] byteArray, mByte;
            int i;
            long value;
            string result, str1;
            char ch;
            bool IsBigEnough;
            
                result = "";
                i = 0;
                byteArray = Encoding.UTF8.GetBytes(str);
                sha512 = new SHA512CryptoServiceProvider();
                mByte = sha512.ComputeHash(byteArray);
                // Same nibble conversion as SHA_1; the 64-byte digest gives 128 uppercase
                // characters.
                for (; i < mByte.Count(); i++)
                {
                    str1 = "";
                    value = mByte[i] / 16;
                    IsBigEnough = value > 9;
                    str1 = IsBigEnough ? ((char)(value - 10 + 65)).ToString() : ((char)(value + 48)).ToString();
                    value = mByte[i] % 16;
                    IsBigEnough = value > 9;
                    ch = IsBigEnough ? (char)(value - 10 + 65) : (char)(value + 48);
                    str1 += ch.ToString();
                    result += str1;
                }
                // Releases the provider before the hex string is returned.
                sha512.Clear();
                return result;
        }
        #endregion

        #endregion
    }
}
