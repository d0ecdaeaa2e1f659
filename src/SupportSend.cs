/*
 * Gathers account, upgrade and purchase details into a support message and serializes it to
 * indented JSON. It then encrypts the JSON with a fixed key and IV and passes the Base64 text to
 * the mobile data manager's sendSupport. IsBitSet decodes the upgrade bitfield for the report.
 * EncryptStringToBytes and DecryptStringFromBytes are matching Rijndael transforms between strings
 * and bytes. SupportCallback shows given text as a support ID.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using DBEntities;
using Newtonsoft.Json;

public class SupportSend
{
	/// <summary>
	/// Shape of the JSON payload; null members are dropped during serialization.
	/// </summary>
	public class supportMessageSend
	{
		public List<IOSTransaction> transactions;
		public List<String> IAPTransactions;
		public String fbid;
		public String platform;
		public String gameVersion;
		
		public int userid;

		public Byte[] upgrades;
		public String ownedUpgrades;

		public String transactionLogs;
	}
	public SupportSend ()
	{
		
	}

	public static void SendSupprt()
	{
		byte[] k = Convert.FromBase64String("AAECAwQFBgcICQoLDA0ODw==");
		byte[] iv = Convert.FromBase64String("AAECAwQFBgcICQoLDA0ODw==");
		// The cast requires the running data manager to be a DataManagerMobile, or an
		// InvalidCastException is thrown.
		var dbMobile = (DataManagerMobile)DataManager.GetInstance();
		
		var msg = new supportMessageSend();

		msg.platform = UnityEngine.Application.platform.ToString();
		msg.gameVersion = Main.BUILD_ID;
        msg.IAPTransactions = new List<String>();
		msg.transactions = dbMobile.getTransactions();
		if(DataManager.GetInstance().user != null)
		{
			msg.fbid = DataManager.GetInstance().user.strFBID;
		}
		if(dbMobile.user != null)
		{
			msg.userid = dbMobile.user.ID;
		}
		if(dbMobile.PlayerData != null && dbMobile.PlayerData.Upgrades != null)
		{
			msg.upgrades = dbMobile.PlayerData.Upgrades;
			// Reports bits 0 through 26 as pairs like (0:True)(1:False); bits past the array read
			// as False, and the initially null string concatenates as empty.
			for(int i = 0; i < 27; i ++)
			{
				msg.ownedUpgrades += "("+i+":"+IsBitSet(msg.upgrades, i)+")";
			}
		}

        // Each store transaction contributes its receipt string.
        if (SydeTia.IAPStore.Strategy != null && SydeTia.IAPStore.Strategy.transactions != null)
        {
            foreach (SydeTia.ITransaction t in SydeTia.IAPStore.Strategy.transactions)
            {
                msg.IAPTransactions.Add(t.GetReceipt());
            }
        }

        string sendData = string.Empty;
        // A serialization error is logged and ends the method, so nothing is encrypted or sent.
        try
        {
            sendData = JsonConvert.SerializeObject(msg,Formatting.Indented, new JsonSerializerSettings
                {
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore,
                    ObjectCreationHandling = ObjectCreationHandling.Replace, 
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });
        }
        catch (JsonWriterException e)
        {
            UnityEngine.Debug.Log("Getting JsonWriterException");
            UnityEngine.Debug.Log(e.Message);
            return;
        }

		// The JSON of an object is never empty, so the empty-text check in the encryptor cannot
		// trip here.
		Byte[] encrypted = EncryptStringToBytes(sendData, k, iv);
		string cryptedstr = Convert.ToBase64String(encrypted);
				
		dbMobile.sendSupport(cryptedstr);	
	}

	/// <summary>
	/// Bits are read most-significant first within each byte: index 10 is byte 1 with mask
	/// 1&lt;&lt;5 (0x20), and indexes at or past the array's bit length return false.
	/// </summary>
	public static bool IsBitSet(Byte[] bitarray, int index)
	{
		if (index < bitarray.Length * 8){
			int x = index / 8;
			int y = 7 - (index % 8);
			return (bitarray[x] & (Byte)(1 << (int)y)) != 0;
		}
		return false;
	}
		
	/// <summary>
	/// Uses RijndaelManaged defaults (CBC mode, PKCS7 padding) with the given key and IV; the
	/// StreamWriter encodes the text as UTF-8.
	/// </summary>
	public static byte[] EncryptStringToBytes(String plainText, Byte[] Key, Byte[] IV)
	{
		// Check arguments.
		if (plainText == null || plainText.Length <= 0)
			throw new ArgumentNullException("plainText");
		if (Key == null || Key.Length <= 0)
			throw new ArgumentNullException("Key");
		if (IV == null || IV.Length <= 0)
			throw new ArgumentNullException("IV");
		byte[] encrypted;

		// Create an RijndaelManaged object
		// with the specified key and IV.
		using (RijndaelManaged rijAlg = new RijndaelManaged())
		{
			rijAlg.Key = Key;
			rijAlg.IV = IV;
			
			// Create an encrytor to perform the stream transform.
			ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
			
			// Create the streams used for encryption.
			using (MemoryStream msEncrypt = new MemoryStream())
			{
				using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
				{
					using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
					{
						//Write all data to the stream.
						swEncrypt.Write(plainText);
					}
					// Read only after the writer's using block ends, because disposing the writer
					// closes the CryptoStream, which writes the final padded block.
					encrypted = msEncrypt.ToArray();
				}
			}
		}		
		// Return the encrypted bytes from the memory stream.
		return encrypted;		
	}

	/// <summary>
	/// decrypt
	/// </summary>
	/// <param name="cipherText">Cipher text.</param>
	/// <param name="Key">Key.</param>
	/// <param name="IV">I v.</param>
	public static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
	{
		// Check arguments.
		if (cipherText == null || cipherText.Length <= 0)
		{
			throw new ArgumentNullException("cipherText");
		}
		if (Key == null || Key.Length <= 0){
			throw new ArgumentNullException("Key");
		}
		if (IV == null || IV.Length <= 0){
			throw new ArgumentNullException("IV");
		}

		// Declare the string used to hold
		// the decrypted text.
		string plaintext = null;
		
		// Create an RijndaelManaged object
		// with the specified key and IV.
		using (RijndaelManaged rijAlg = new RijndaelManaged())
		{
			// The key and IV must match those given to EncryptStringToBytes for the text to come
			// back.
			rijAlg.Key = Key;
			rijAlg.IV = IV;
			
			// Create a decrytor to perform the stream transform.
			ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
			
			// Create the streams used for decryption.
			using (MemoryStream msDecrypt = new MemoryStream(cipherText))
			{
				using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
						
				{
					// The reader decodes UTF-8, matching the writer in EncryptStringToBytes.
					using (StreamReader srDecrypt = new StreamReader(csDecrypt))
					{
						
						// Read the decrypted bytes from the decrypting stream
						// and place them in a string.
						plaintext = srDecrypt.ReadToEnd();
						
					}
					
				}
				
			}
			
		}
		
		return plaintext;
		
	}

	internal static void SupportCallback(string text)
	{		
		Helper.ShowText("Support ID:", text + Environment.NewLine + "Please include this in emails to customer support");
	}
}
