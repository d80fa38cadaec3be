/*
 * Unlocks a protected document through the viewer's login endpoint. A PUT to the login path
 * returns a token and an RSA public key as hex. A random RC4 key encrypts the JSON credentials,
 * and RSA encrypts that key's hex text. Both go with the token in a POST to the alias path.
 * HexEncoder and Rc4Encrypt supply these encodings. LbResult carries the parsed reply and, when
 * LbHeader is set, whether the responding server matched WvUrl.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Brisalia.WebViewer.Client.WvUnlockClient
{
  public static class HexEncoder
  {
    /// <summary>
    /// Each entry holds the two uppercase hex digits of its index: the first digit in the low 16
    /// bits, the second in the high 16 bits.
    /// </summary>
    private static readonly uint[] _lookup32 = CreateLookup32();
        
    private static uint[] CreateLookup32()
    {
      uint[] result = new uint[256];
      for (int i = 0; i < 256; i++)
      {
        string s = i.ToString("X2");
        // For i = 171, s is "AB", so the entry is 0x41 + (0x42 << 16) = 0x00420041.
        result[i] = ((uint)s[0]) + ((uint)s[1] << 16);
      }

      return result;
    }

    public static string ByteArrayToHexViaLookup32(byte[] bytes)
    {
      var lookup32 = _lookup32;
      // Two characters per byte, so { 0x0F, 0xA0 } becomes "0FA0".
      var result = new char[bytes.Length * 2];
      for (int i = 0; i < bytes.Length; i++)
      {
        var val = lookup32[bytes[i]];
        result[2*i] = (char)val;
        result[2*i + 1] = (char) (val >> 16);
      }
      return new string(result);
    }

    public static byte[] HexToByteArray(string hex)
    {
      // An odd-length string throws at the last Substring, because only one character is left.
      byte[] bytes = new byte[hex.Length / 2];
      for (int i = 0; i < hex.Length; i += 2)
      {
        var str = hex.Substring(i, 2);
        // HexNumber accepts both cases, so "ab" and "AB" both give 171.
        bytes[i / 2] = byte.Parse(str, System.Globalization.NumberStyles.HexNumber);
      }
      return bytes;
    }
  }
  /// <summary>
  /// RC4: the key shuffles a 256-byte permutation, and the resulting keystream is XORed with the
  /// data. Applying it twice with the same key restores the input, which is why Encrypt and Decrypt
  /// share one path.
  /// </summary>
  public static class Rc4Encrypt
  {
    public static string Encrypt(string key, string data)
    {
      // The string overloads take UTF-16 bytes for both key and text, and carry the ciphertext as
      // Base64.
      var encoder = UnicodeEncoding.Unicode;
      return Convert.ToBase64String(Encrypt(encoder.GetBytes(key), encoder.GetBytes(data)));
    }
        
    public static string Decrypt(string key, string data)
    {
      var encoding = UnicodeEncoding.Unicode;
      return encoding.GetString(Encrypt(encoding.GetBytes(key), Convert.FromBase64String(data)));
    }
        
    public static byte[] Encrypt(byte[] key, byte[] data)
    {
      return EncryptOutput(key, data).ToArray();
    }

    public static byte[] Decrypt(byte[] key, byte[] data)
    {
      return EncryptOutput(key, data).ToArray();
    }

    private static byte[] EncryptInitialize(byte[] key)
    {
      byte[] s = Enumerable.Range(0, 256)
        .Select(i => (byte)i)
        .ToArray();

      for (int i = 0, j = 0; i < 256; i++)
      {
        // An empty key throws here, because i % 0 divides by zero.
        j = (j + key[i % key.Length] + s[i]) & 255;

        Swap(s, i, j);
      }

      return s;
    }

    private static System.Collections.Generic.IEnumerable<byte> EncryptOutput(byte[] key, System.Collections.Generic.IEnumerable<byte> data)
    {
      byte[] s = EncryptInitialize(key);

      int i = 0;
      int j = 0;

      // Select is lazy and captures i, j and s, so the state advances once per byte only while
      // ToArray enumerates. Enumerating the same sequence again would continue the stream rather
      // than restart it.
      return data.Select((b) =>{
        i = (i + 1) & 255;
        j = (j + s[i]) & 255;

        Swap(s, i, j);

        // After i and j advance and swap, each data byte is XORed with s[(s[i] + s[j]) mod 256].
        return (byte)(b ^ s[(s[i] + s[j]) & 255]);
      });
    }

    private static void Swap(byte[] s, int i, int j)
    {
      var c = s[i];

      s[i] = s[j];
      s[j] = c;
    }
  }

  /// <summary>
  /// MatchRequested stays null unless the client has an LbHeader.
  /// </summary>
  public class LbResult<T>
  {
    public bool? MatchRequested { get; set; } 
    public string ServedBy { get; set; } 
    public T Result { get; set; }
  }

  public class WvUnlockClient
  {
    /// <summary>
    /// The HttpClient is supplied by the caller and never disposed here.
    /// </summary>
    private readonly HttpClient _httpClient;

    public WvUnlockClient(HttpClient httpClient, string wvUrl, string lbHeader = null)
    {
      _httpClient = httpClient;
      LbHeader = lbHeader;
      WvUrl = wvUrl;
    }

    public string WvUrl { get; set; }
    public string LbHeader { get; set; }

    public async Task<Data> GetLoginData()
    {
      var url = this.WvUrl + "/api/1.0/login/";
      var requestMessage = new HttpRequestMessage(HttpMethod.Put, url);
      // When set, LbHeader replaces the Host header, while the request still goes to WvUrl.
      if (LbHeader != null)
        requestMessage.Headers.Host = LbHeader;
      var res = await _httpClient.SendAsync(requestMessage);
      var json = await res.Content.ReadAsStringAsync();
      // Yields the token, modulus and exponent that UnlockDocumentWithLbData uses to encrypt the
      // login.
      return JsonConvert.DeserializeObject<Data>(json);
    }

    public async Task<LoginResponse> UnlockDocument(string username, string password, string alias, Data data = null)
    {
      // Drops the server information and keeps only the parsed reply.
      var result = await this.UnlockDocumentWithLbData(username, password, alias, data);
      return result.Result;
    }

    public async Task<LbResult<LoginResponse>> UnlockDocumentWithLbData(string username, string password, string alias, Data data = null)
    {
      try
      {
        // Passing earlier login data skips the PUT round trip; otherwise a fresh token and key are
        // fetched for this call.
        var ld = data ?? await GetLoginData();
        var url = WvUrl + "/api/1.0/login/" + alias;

        var credentials = new Credentials() { Username = username, Password = password, RemeberMe = true };
        var cipher = CipherUtilities.GetCipher("RSA/NONE/PKCS1Padding");

        var modulus = HexEncoder.HexToByteArray(ld.Modulus);
        var exponent = HexEncoder.HexToByteArray(ld.Exponent);

        // The modulus is read as unsigned (sign 1). The exponent goes through the byte-array
        // constructor, which reads it as two's complement.
        var key = new RsaKeyParameters(false,
          new Org.BouncyCastle.Math.BigInteger(1, modulus),
          new Org.BouncyCastle.Math.BigInteger(exponent));

        cipher.Init(true, key);

        // 17 random bytes become 34 hex characters below.
        var rc4Key = GetRandomBytes(17);

        // RSA encrypts the key's hex text as UTF-8, while RC4 below uses the raw 17 bytes.
        var hexRc4Key = Encoding.UTF8.GetBytes(HexEncoder.ByteArrayToHexViaLookup32(rc4Key));

        var keyInBytes = cipher.DoFinal(hexRc4Key, 0, hexRc4Key.Length);

        // The credentials are serialized to JSON and encrypted as UTF-8; RemeberMe is always true.
        var encryptedBytes = Rc4Encrypt.Encrypt(rc4Key, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(credentials)));

        var content = new LoginData()
        {
          EncryptedRequest = HexEncoder.ByteArrayToHexViaLookup32(encryptedBytes),
          Key = HexEncoder.ByteArrayToHexViaLookup32(keyInBytes),
          Token = ld.Token
        };

        var requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
        requestMessage.Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
        if (LbHeader != null)
          requestMessage.Headers.Host = LbHeader;

        var res = await _httpClient.SendAsync(requestMessage);

        var result = new LbResult<LoginResponse>();
        try
        {
          // Takes the first x-served-by value. Any exception in this block is swallowed, leaving
          // the fields unset.
          result.ServedBy = res.Headers.TryGetValues("x-served-by", out var servedBy) ? servedBy.FirstOrDefault() : null;
          if (LbHeader != null)
          {
            // A missing header gives false; otherwise the result is true only if WvUrl contains
            // the served-by text.
            if (result.ServedBy == null)
              result.MatchRequested = false;
            else result.MatchRequested = this.WvUrl.Contains(result.ServedBy);
          }
        }
        catch (Exception e)
        {
        }

        // The body is read whatever the status code.
        var stringRes = await res.Content.ReadAsStringAsync();
        try
        {
          result.Result = JsonConvert.DeserializeObject<LoginResponse>(stringRes);
          return result;
        }
        catch
        {
          // A body that is not valid JSON for LoginResponse becomes its Message, so the caller
          // still sees the server's text.
          result.Result = new LoginResponse() { Message = stringRes };
          return result;
        }
      }
      catch (Exception e)
      {
        // Any failure in the steps above is written to the console and rethrown unchanged.
        Console.WriteLine(e);
        throw;
      }
    }


    private byte[] GetRandomBytes(int count)
    {
      // Uses the cryptographic generator, which is disposed after filling the array.
      using (var random = RandomNumberGenerator.Create())
      {
        byte[] data = new byte[count];
        random.GetBytes(data);
        return data;
      }
    }

    /// <summary>
    /// Shape of the PUT reply; Modulus and Exponent arrive as hex strings.
    /// </summary>
    public class Data
    {
      public string Token { get; set; }
      public string Modulus { get; set; }
      public string Exponent { get; set; }
    }

    /// <summary>
    /// Body of the unlock POST; Key and EncryptedRequest are uppercase hex.
    /// </summary>
    class LoginData
    {
      public string Token { get; set; }
      public string Key { get; set; }
      public string EncryptedRequest { get; set; }
    }

    /// <summary>
    /// Either parsed from the JSON reply, or holding the raw body in Message.
    /// </summary>
    public class LoginResponse
    {
      public string Message { get; set; }
      public string RedirectTo { get; set; }
    }

    public class Credentials
    {
      public string Username { get; set; }
      public string Password { get; set; }
      public bool RemeberMe { get; set; }
    }
  }
}
