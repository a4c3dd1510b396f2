// Stands in for the PublicKeyConvert helpers (PEMKeyLoader: an X.509 RSA public key into an RSACryptoServiceProvider) and the Crypto MD5 helper.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PublicKeyConvert
{
    public static class PEMKeyLoader
    {
        // 1.2.840.113549.1.1.1
        const string RsaEncryptionOid = "KoZIhvcNAQEB";

        // key: base64 SubjectPublicKeyInfo, with or without the PEM armour lines; null when it is not an RSA key.
        public static RSACryptoServiceProvider CryptoServiceProviderFromPublicKeyInfo(string key)
        {
            try
            {
                var base64 = new StringBuilder();
                foreach (string line in key.Split('\n'))
                {
                    if (!line.StartsWith("-----"))
                    {
                        base64.Append(line.Trim());
                    }
                }
                var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(base64.ToString())));
                Enter(reader, 0x30);
                int algorithmLength = Enter(reader, 0x30);
                byte[] oid = reader.ReadBytes(Enter(reader, 0x06));
                if (Convert.ToBase64String(oid) != RsaEncryptionOid)
                {
                    return null;
                }
                if (algorithmLength > 11)
                {
                    reader.ReadBytes(algorithmLength - 11);
                }
                Enter(reader, 0x03);
                reader.ReadByte();
                Enter(reader, 0x30);
                var parameters = new RSAParameters
                {
                    Modulus = ReadInteger(reader),
                    Exponent = ReadInteger(reader)
                };
                var rsa = new RSACryptoServiceProvider();
                rsa.ImportParameters(parameters);
                return rsa;
            }
            catch (Exception)
            {
                return null;
            }
        }

        static int Enter(BinaryReader reader, byte tag)
        {
            if (reader.ReadByte() != tag)
            {
                throw new FormatException("unexpected DER tag");
            }
            int length = reader.ReadByte();
            if (length > 0x80)
            {
                int count = length - 0x80;
                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | reader.ReadByte();
                }
            }
            return length;
        }

        static byte[] ReadInteger(BinaryReader reader)
        {
            byte[] value = reader.ReadBytes(Enter(reader, 0x02));
            int skip = 0;
            while (skip < value.Length - 1 && value[skip] == 0)
            {
                skip++;
            }
            byte[] result = new byte[value.Length - skip];
            Array.Copy(value, skip, result, 0, result.Length);
            return result;
        }
    }
}

namespace NibbleString
{
    internal static class Placeholder
    {
    }
}
