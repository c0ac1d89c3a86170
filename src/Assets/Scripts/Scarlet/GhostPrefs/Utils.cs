using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Scarlet.GhostPrefs {
	/// <summary>
	/// Various helper methods for converting between various representations
	/// and encodings.
	/// </summary>
	public class Utils {
		public static byte[] ByteFromUTF8String(string input)
		{
			// A null input throws ArgumentNullException.
			return Encoding.UTF8.GetBytes(input);
		}

		public static string ByteToUTF8String(byte[] input)
		{
			return Encoding.UTF8.GetString(input);
		}

		public static byte[] ByteFromBase64String(string input)
		{
			// Throws FormatException on input that isn't valid base64.
			return System.Convert.FromBase64String(input);
		}

		public static string ByteToBase64String(byte[] input)
		{
			return System.Convert.ToBase64String(input);
		}

		/// <summary>
		/// Represents a Dictionary as a comma seperated values string.
		/// </summary>
		/// <returns>
		/// Commma seperated values string. A trailing comma is omitted.
		/// </returns>
		/// <param name='dictionary'>
		/// A Dictionary. String keys and values only.
		/// </param>
		public static string DictionaryToString(Dictionary<string,string> dictionary) {
			// {a:1, b:2} becomes "a:1,b:2", and an empty dictionary becomes "". To round-trip
			// through StringToDictionary, keys and values must not contain ',' or ':'.
			StringBuilder sb = new StringBuilder();
			bool firstRun = true;

			foreach (string key in dictionary.Keys) {
				if (firstRun) {
					firstRun = false;
				} else {
					sb.Append(",");
				}
				sb.Append(key);
				sb.Append(":");
				sb.Append(dictionary[key].ToString());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Takes a string representing a Dictionary encoded as a comma seperated values
		/// string and unpacks it as a Dictionary.
		/// </summary>
		/// <returns>
		/// A Dictionary.
		/// </returns>
		/// <param name='csv'>
		/// Comma seperated values string.
		/// </param>
		public static Dictionary<string,string> StringToDictionary(string csv) {
			Dictionary<string,string> dictionary = new Dictionary<string,string>();

			if (! string.IsNullOrEmpty(csv)) {
				// A null or empty csv gives an empty dictionary. An item with no ':' throws
				// IndexOutOfRangeException, a repeated key throws ArgumentException, and text
				// after a second ':' is dropped.
				string[] splitlist = csv.Split(',');

				foreach (string splitItem in splitlist) {
					string[] splitItemSplit = splitItem.Split(':');
					string key = splitItemSplit[0];
					string val = splitItemSplit[1];
					dictionary.Add(key, val);
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Represents a Dictionary as a JSON string.
		/// </summary>
		/// <returns>
		/// JSON string. A trailing comma is omitted.
		/// </returns>
		/// <param name='dictionary'>
		/// A Dictionary. String keys and values only.
		/// </param>
		public static string DictionaryToJSON(Dictionary<string,string> dictionary) {
			// {a:1} becomes {"a":"1"}, and an empty dictionary becomes {}.
			StringBuilder sb = new StringBuilder("{");
			bool firstRun = true;

			foreach (string key in dictionary.Keys) {
				if (firstRun) {
					firstRun = false;
				} else {
					sb.Append(",");
				}
				sb.Append(JSONString(key));
				sb.Append(":");
				sb.Append(JSONString(dictionary[key].ToString()));
			}

			sb.Append("}");
			return sb.ToString();
		}

		// A string as a JSON string literal: quoted, with quotes, backslashes and control characters escaped.
		static string JSONString(string input) {
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in input)
				sb.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
			return sb.Append('"').ToString();
		}
	}
}
