/*
 * Encrypts and decrypts text with a Rijndael cipher whose key and IV come from fixed strings, and
 * hashes text to hex with MD5. Encrypto and Decrypto both set the key and IV through GetLegalKey
 * and GetLegalIV before building a transform, so the two directions match while Key stays
 * unchanged. Ciphertext is carried as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
namespace DownloadService
{
  public class SymmetricMethod : IDisposable
  {
    private SymmetricAlgorithm mCSP;
    public string Key = Obfuscator.Methods.GetString(3106);
    public SymmetricMethod()
    {
      mCSP = new RijndaelManaged();
    }
    /// <summary>
    /// Hashes the bytes of str in the system default encoding and turns the 16-byte hash into
    /// uppercase hex through BitConverter.
    /// </summary>
    public static string UserMd5(string str)
    {
      byte[] encbuff = Encoding.Default.GetBytes(str);
      MD5 md5 = new MD5CryptoServiceProvider();
      byte[] hash = md5.ComputeHash(encbuff);
      return BitConverter.ToString(hash).Replace(Obfuscator.Methods.GetString(3122), "");
    }
    private byte[] GetLegalKey()
    {
      string str = Key;
      // GenerateKey is called only to learn the key size; the random key is discarded. Key is then
      // cut or space-padded to that length, e.g. a 10-character Key with a 32-byte key gets 22
      // spaces.
      mCSP.GenerateKey();
      byte[] temp = mCSP.Key;
      int intLength = temp.Length;
      if (str.Length > intLength)
      {
        str = str.Substring(0, intLength);
      }
      else if (str.Length < intLength)
      {
        str = str.PadRight(intLength, ' ');
      }
      return Encoding.ASCII.GetBytes(str);
    }
    private byte[] GetLegalIV()
    {
      string str = Obfuscator.Methods.GetString(3128);
      // Same sizing as GetLegalKey, here against the IV length (16 bytes for the default Rijndael
      // block).
      mCSP.GenerateIV();
      byte[] temp = mCSP.IV;
      int intLength = temp.Length;
      if (str.Length > intLength)
      {
        str = str.Substring(0, intLength);
      }
      else if (str.Length < intLength)
      {
        str = str.PadRight(intLength, ' ');
      }
      return Encoding.ASCII.GetBytes(str);
    }
    public string Encrypto(string Source)
    {
      byte[] bytIn = Encoding.UTF8.GetBytes(Source);
      MemoryStream ms = new MemoryStream();
      mCSP.Key = GetLegalKey();
      mCSP.IV = GetLegalIV();
      ICryptoTransform ct = mCSP.CreateEncryptor();
      CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
      cs.Write(bytIn, 0, bytIn.Length);
      // Writes the padded last block; without it ToArray would lack the end of the ciphertext.
      cs.FlushFinalBlock();
      ms.Close();
      byte[] bytOut = ms.ToArray();
      return Convert.ToBase64String(bytOut);
    }
    public string Decrypto(string Source)
    {
      try
      {
        byte[] bytIn = Convert.FromBase64String(Source);
        MemoryStream ms = new MemoryStream(bytIn, 0, bytIn.Length);
        mCSP.Key = GetLegalKey();
        mCSP.IV = GetLegalIV();
        ICryptoTransform ct = mCSP.CreateDecryptor();
        CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Read);
        StreamReader sr = new StreamReader(cs);
        return sr.ReadToEnd();
      }
      catch (Exception)
      {
        // Bad Base64 or a failed decrypt returns the input unchanged.
        return Source;
      }
    }
    public void Dispose()
    {
      mCSP.Dispose();
      GC.SuppressFinalize(this);
    }
  }
}
