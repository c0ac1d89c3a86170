/*
 * Stores PlayerPrefs strings and ints with both key and value AES-encrypted under a key hashed
 * from a fixed string, each stored as Base64 of a 16-byte IV followed by the ciphertext. Values
 * get a random IV on each write; stored key names get a deterministic IV so the same key finds the
 * same entry again.
 */
using UnityEngine;
using System.Security.Cryptography;
using Scarlet.GhostPrefs;

public static class GhostPrefs {

	static readonly byte[] secret = SHA256.Create().ComputeHash(Utils.ByteFromUTF8String("stratO.GhostPrefs"));

	public static string EncryptString(string value) {
		// A fresh random IV makes the same value store differently on each write.
		byte[] iv = new byte[16];
		RandomNumberGenerator.Create().GetBytes(iv);
		return Encrypt(value, iv);
	}

	public static string DecryptString(string value) {
		byte[] data = Utils.ByteFromBase64String(value);
		// Data shorter than one IV gives an empty string.
		if (data.Length < 16) return string.Empty;
		byte[] iv = new byte[16];
		System.Array.Copy(data, iv, 16);
		using (Aes aes = Aes.Create()) {
			return Utils.ByteToUTF8String(aes.CreateDecryptor(secret, iv).TransformFinalBlock(data, 16, data.Length - 16));
		}
	}

	public static void SetString(string key, string value) {
		PlayerPrefs.SetString(StoredKey(key), EncryptString(value));
	}

	public static string GetString(string key, string defaultValue) {
		string stored = PlayerPrefs.GetString(StoredKey(key), string.Empty);
		// An empty or missing entry returns the default untouched.
		return stored.Length == 0 ? defaultValue : DecryptString(stored);
	}

	public static void SetInt(string key, int value) {
		SetString(key, value.ToString());
	}

	public static int GetInt(string key, int defaultValue) {
		// A null default marks a missing entry, so an absent key can be told apart from any stored
		// number.
		string value = GetString(key, null);
		return value == null ? defaultValue : int.Parse(value);
	}

	public static void Save() {
		PlayerPrefs.Save();
	}

	// a key always encrypts to the same stored key: its IV is a keyed hash of the key
	static string StoredKey(string key) {
		byte[] iv = new byte[16];
		System.Array.Copy(new HMACSHA256(secret).ComputeHash(Utils.ByteFromUTF8String(key)), iv, 16);
		return Encrypt(key, iv);
	}

	static string Encrypt(string value, byte[] iv) {
		byte[] plain = Utils.ByteFromUTF8String(value);
		using (Aes aes = Aes.Create()) {
			byte[] cipher = aes.CreateEncryptor(secret, iv).TransformFinalBlock(plain, 0, plain.Length);
			byte[] data = new byte[16 + cipher.Length];
			iv.CopyTo(data, 0);
			cipher.CopyTo(data, 16);
			return Utils.ByteToBase64String(data);
		}
	}
}
