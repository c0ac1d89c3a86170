/*
 * On start, saves a string under a fixed key through GhostPrefs, reads it back and logs it. The
 * GUI encrypts the text field and decrypts only the last encrypted result. The labels appear only
 * when their strings are non-empty.
 */
using UnityEngine;

public class EncryptionExample : MonoBehaviour {

	public string stringToEncrypt;
	private string guiStringToEncrypt = "This string will be encrypted";
	private string guiDecryptedString = string.Empty;
	private string encryptedString = string.Empty;

	// Use this for initialization
	void Start () {
		Debug.Log("Saving value to GhostPrefs: 'savedString'");
		SetStringExample("savedString");
		Debug.Log("Got value from GhostPrefs: " + GetStringExample());
	}
	
	private void SetStringExample(string value) {
		GhostPrefs.SetString("stringKey", value);
	}

	private string GetStringExample() {
		// null is the default passed for a missing key.
		return GhostPrefs.GetString("stringKey", null);
	}

	private void OnGUI() {
		//Create the GUI for encrypting and decrypting
		guiStringToEncrypt = GUI.TextField(new Rect(100, 150, 300, 50), guiStringToEncrypt);
		if(GUI.Button(new Rect(100, 220, 150, 50), "Encrypt!")) {
			encryptedString = GhostPrefs.EncryptString(guiStringToEncrypt);
		}

		if(GUI.Button(new Rect(250, 220, 150, 50), "Decrypt!")) {
			guiDecryptedString = GhostPrefs.DecryptString(encryptedString);
		}

		if(!string.IsNullOrEmpty(encryptedString)) {
			GUI.Label(new Rect(100, 275, 300, 25), "Encrypted value:");
			GUI.Label(new Rect(100, 300, 300, 50), encryptedString);
		}
		if(!string.IsNullOrEmpty(guiDecryptedString)) {
			GUI.Label(new Rect(100, 350, 300, 25), "Decrypted value:");
			GUI.Label(new Rect(100, 375, 300, 50), guiDecryptedString);
		}
	}
}
