// Stand-in for Mono.Android's Java.Lang and Java.Security types: the members the app calls, on .NET.
using System.IO;
using System.Security.Cryptography;
using Java.Security.Spec;

namespace Java.Lang
{
    public class Object { }

    public interface ICharSequence
    {
        int Length();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) => this.value = value;
        public int Length() => value.Length;
        public override string ToString() => value;
    }

    public static class Math
    {
        public static int Max(int a, int b) => System.Math.Max(a, b);
        public static int Min(int a, int b) => System.Math.Min(a, b);
    }
}

namespace Java.Security
{
    public interface IPublicKey { }

    sealed class RsaPublicKey : Java.Lang.Object, IPublicKey
    {
        internal readonly RSA Rsa = RSA.Create();
    }

    public sealed class KeyFactory : Java.Lang.Object
    {
        KeyFactory() { }

        /// <summary>
        /// Only RSA is offered; another name throws ArgumentException here, where Java throws
        /// NoSuchAlgorithmException.
        /// </summary>
        public static KeyFactory GetInstance(string algorithm) =>
            algorithm == "RSA" ? new KeyFactory() : throw new System.ArgumentException($"{algorithm} KeyFactory not available");

        public IPublicKey GeneratePublic(IKeySpec keySpec)
        {
            var key = new RsaPublicKey();
            key.Rsa.ImportSubjectPublicKeyInfo(((X509EncodedKeySpec)keySpec).Encoded, out _);
            return key;
        }
    }

    /// <summary>SHA1withRSA: SHA-1 with PKCS#1 v1.5 padding, by .NET's RSA.</summary>
    public sealed class Signature : Java.Lang.Object
    {
        readonly MemoryStream data = new();
        RSA rsa;

        Signature() { }

        /// <summary>
        /// Only SHA1withRSA is offered; others throw ArgumentException rather than Java's
        /// NoSuchAlgorithmException.
        /// </summary>
        public static Signature GetInstance(string algorithm) =>
            algorithm == "SHA1withRSA" ? new Signature() : throw new System.ArgumentException($"{algorithm} Signature not available");

        public void InitVerify(IPublicKey publicKey)
        {
            rsa = ((RsaPublicKey)publicKey).Rsa;
            data.SetLength(0);
        }

        public void Update(byte[] input) => data.Write(input);

        /// <summary>Verifies what Update gave since the last verify, and starts over.</summary>
        public bool Verify(byte[] signature)
        {
            try { return rsa.VerifyData(data.ToArray(), signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1); }
            finally { data.SetLength(0); }
        }
    }
}

namespace Java.Security.Spec
{
    public interface IKeySpec { }

    public sealed class X509EncodedKeySpec : Java.Lang.Object, IKeySpec
    {
        public X509EncodedKeySpec(byte[] encodedKey) => Encoded = encodedKey;
        internal byte[] Encoded { get; }
    }
}
