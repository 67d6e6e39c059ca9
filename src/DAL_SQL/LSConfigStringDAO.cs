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
