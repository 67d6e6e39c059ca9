/*
 * Encrypts configuration strings with AES-CBC under two built-in keys, one for the LSString
 * connection string and one for the PassString passphrase, and hashes staff passwords with salted
 * PBKDF2. Create derives the IV from the key, so under a given key the same plaintext always gives
 * the same Base64 ciphertext. DecryptPassString decrypts the passphrase from LS.config and hashes
 * it with SHA-256 into a 32-byte key usable with EncryDataString and DecryDataString.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using LS.DAL;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 配置字符串加解密：AES，密文为 Base64
    /// </summary>
    public class LSConfigStringDAO
    {
        //LSString（连接串）的内置密钥
        private const string LsKey = "LS.GARTATRO.LSString.Key.2015+01";
        //PassString（存储密文的口令）的内置密钥
        private const string PassKey = "LS.GARTATRO.PassString.Key.2015+";

        /// <summary>
        /// 加密LS字符串
        /// </summary>
        public string EncryptLsString(string Str)
        {
            // Both built-in keys are 32 ASCII characters, so their UTF-8 bytes give a 32-byte
            // AES-256 key.
            return EncryDataString(Str, Encoding.UTF8.GetBytes(LsKey));
        }

        /// <summary>
        /// 解密 LS.config 中的 LSString
        /// </summary>
        internal string DecryptLsString(string Str)
        {
            return DecryDataString(Str, Encoding.UTF8.GetBytes(LsKey));
        }

        public string EncryptPassString(string Str)
        {
            return EncryDataString(Str, Encoding.UTF8.GetBytes(PassKey));
        }

        /// <summary>
        /// LS.config 中 PassString 的口令转为数据加密的密钥
        /// </summary>
        public byte[] DecryptPassString()
        {
            var pass = DecryDataString(SqlHelper.GetSetting("PassString"), Encoding.UTF8.GetBytes(PassKey));
            return SHA256.HashData(Encoding.UTF8.GetBytes(pass));
        }

        public string EncryDataString(string Str, byte[] Key)
        {
            using (var aes = Create(Key))
            {
                var data = Encoding.UTF8.GetBytes(Str);
                // EncryptCbc pads with PKCS7 by default, so input of any length works.
                return Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
            }
        }

        public string DecryDataString(string Str, byte[] Key)
        {
            using (var aes = Create(Key))
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(Str), aes.IV));
            }
        }

        /// <summary>
        /// 人员密码的存储形式：PBKDF2（SHA256）加盐散列，“盐.散列”，各为 Base64
        /// </summary>
        public string HashPsd(string PassWord)
        {
            // A fresh salt on each call makes two hashes of the same password differ, so stored
            // values must be checked with CheckPsd rather than compared directly.
            var salt = RandomNumberGenerator.GetBytes(16);
            return Convert.ToBase64String(salt) + "." + Convert.ToBase64String(Pbkdf2(PassWord, salt));
        }

        /// <summary>
        /// 密码与 HashPsd 存下的形式是否相符
        /// </summary>
        public bool CheckPsd(string Stored, string PassWord)
        {
            // Base64 never contains a dot, so the split yields salt and hash. Any other part count
            // gives false, and invalid Base64 throws FormatException.
            var part = Stored.Split('.');
            return part.Length == 2 && CryptographicOperations.FixedTimeEquals(Convert.FromBase64String(part[1]),
                Pbkdf2(PassWord, Convert.FromBase64String(part[0])));
        }

        private static byte[] Pbkdf2(string PassWord, byte[] Salt)
        {
            // Changing the iteration count or the output length stops existing stored hashes from
            // matching.
            return Rfc2898DeriveBytes.Pbkdf2(PassWord, Salt, 100000, HashAlgorithmName.SHA256, 32);
        }

        private static Aes Create(byte[] Key)
        {
            var aes = Aes.Create();
            aes.Key = Key;
            //同一明文得到同一密文，配置值可以复现
            aes.IV = MD5.HashData(Key);
            return aes;
        }
    }
}
