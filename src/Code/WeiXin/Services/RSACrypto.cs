using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 加密保存/读取对象：对象用随机AES密钥加密，AES密钥用本机用户的RSA密钥加密
    /// </summary>
    public class RSACrypto
    {
        private static RSACryptoServiceProvider GetRSA()
        {
            CspParameters csp = new CspParameters();
            csp.KeyContainerName = "WCClient.WeiXin";
            return new RSACryptoServiceProvider(csp);
        }

        public static void SaveEncrypted(string path, object data)
        {
            using (Aes aes = Aes.Create())
            using (RSACryptoServiceProvider rsa = GetRSA())
            using (FileStream fs = new FileStream(path, FileMode.Create))
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                byte[] key = rsa.Encrypt(aes.Key, true);
                writer.Write(key.Length);
                writer.Write(key);
                writer.Write(aes.IV.Length);
                writer.Write(aes.IV);
                using (CryptoStream cs = new CryptoStream(fs, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    new BinaryFormatter().Serialize(cs, data);
                }
            }
        }

        public static object ReadDecrypted(string path)
        {
            using (Aes aes = Aes.Create())
            using (RSACryptoServiceProvider rsa = GetRSA())
            using (FileStream fs = new FileStream(path, FileMode.Open))
            using (BinaryReader reader = new BinaryReader(fs))
            {
                aes.Key = rsa.Decrypt(reader.ReadBytes(reader.ReadInt32()), true);
                aes.IV = reader.ReadBytes(reader.ReadInt32());
                using (CryptoStream cs = new CryptoStream(fs, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    return new BinaryFormatter().Deserialize(cs);
                }
            }
        }
    }
}
