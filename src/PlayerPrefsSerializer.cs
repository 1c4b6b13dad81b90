/*
 * Keeps every saved int, float and string in one in-memory SaveData, keyed by lowercased key and
 * loaded on first access through InitData. Setters mark it Dirty, which raises OnSaveChange. Save
 * serializes it with BinaryFormatter, encodes it as Base64, encrypts it with a Rijndael key from
 * Rfc2898DeriveBytes and stores it under the one PlayerPrefs key savedata. Merge folds another
 * SaveData in key by key, following a SaveDataMergePreference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Stores the first character as its code plus coef, and each later one as its code minus the
/// previous stored value plus coef; getString decodes with previous stored value plus stored value
/// minus coef. With coef 5 and "AB", A is stored as 70 and B as 66 - 70 + 5 = 1, and 70 + 1 - 5
/// gives 66.
/// </summary>
internal class PasswordContainer
{
	private int [] crypString ;
	private int currentPos ;
	
	private static int coef = 0;

	
	public PasswordContainer()
	{		
		// coef is static, so it is chosen once and shared by every instance; the loop retries
		// until it is nonzero, leaving it in -99..-1 or 1..99.
		while(coef == 0)
		{
			System.Random r = new System.Random(DateTime.Now.Millisecond * DateTime.Now.Second * DateTime.Now.Minute);
			coef = ((((r.Next(0, Int32.MaxValue) * r.Next(0, 100)) & 1) == 0)? 1 : -1) * r.Next(0, 100);
			
			DateTime.IsLeapYear(2013);
		}
	}
	
	public void addChar(char c)
	{
		if (crypString == null)
		{
			// Only the first call allocates the 256 slots; a call after the 256th character writes
			// past the array and throws IndexOutOfRangeException.
			crypString = new int [256];
			for (int i = 1 ; i < 256 ; i++)
			{
				crypString[i] = 0;
			}
			crypString[0] = c + coef;
		}
		else
		{
			crypString[currentPos + 1] = c - crypString[currentPos] + coef;
			currentPos ++;
		}
	}
	

	
	public string getString()
	{
		string retval = string.Empty;
		for (int i = 0 ; i < currentPos ; i++)
		{
			if (i == 0)
			{
				retval += Convert.ToChar(crypString[0] - coef);
			}
			else
			{
				if (crypString [i] != 0)
				{
					retval += Convert.ToChar(crypString[i - 1] + crypString[i] - coef);
				}
			}
		}
		return retval;
	}
	
}

public class PlayerPrefsSerializer {
	


	
	/// <summary>
	/// Encrypt and Decrypt both join these pieces into the password, salt and IV strings, and both
	/// must get identical values for a save to read back.
	/// </summary>
	private static readonly string Rand = "RAND_";
	private static readonly string PasswordHash = "PWD_1";
	private static readonly string PasswordHash2 = "PWD_2";
	private static readonly string SaltKey = "SAL1";
	private static readonly string SaltKey2 = "SALT2";
	private static readonly string VIKey = "IV_01";
	private static readonly string VIKey2 = "IV_002";


	[Serializable]
	public class SaveData{
		public Dictionary<string, int> dataInt;
		public Dictionary<string, float> dataFloat;
		public Dictionary<string, string> dataString;
		
		public SaveData(){
			dataInt = new Dictionary<string, int>();
			dataFloat = new Dictionary<string, float>();
			dataString = new Dictionary<string, string>();
		}
	}
	private static SaveData data;
	
	private static bool dirty;
	public static event Action<bool> OnSaveChange = delegate {};
	public static bool Dirty{
		get{
			return dirty;
		}
		// Raises OnSaveChange before storing, on every assignment including false, so a handler
		// that reads Dirty still sees the old value; the empty delegate lets it fire with no
		// subscribers.
		private set{
			OnSaveChange(value);
			dirty = value;
		}
	}

	private static string iCloudMerge = string.Empty;

	/// <summary>
	/// check2 ties a save to the signed-in user: Merge ignores any save whose check2 differs from
	/// Social.localUser.id.
	/// </summary>
	public static void UpdateCloud()
	{
		if (Social.localUser.authenticated)
		{
			SetString("check2", Social.localUser.id);
		}
	}

	public static void UpdatePlayer()
	{
		// Writes straight into the dictionary, so unlike SetString it does not mark the save
		// Dirty; InitData discards a loaded save whose check1 names another device.
		if (data != null) data.dataString["check1"] = SystemInfo.deviceUniqueIdentifier;
	}


	// Reads back only what a save holds: SaveData, its dictionaries and their parts; any other type
	// named in the bytes is refused before it is built.
	class SaveDataBinder : SerializationBinder
	{
		/// <summary>
		/// Each dictionary is serialized together with its string comparer, so the comparer's type
		/// must be allowed too.
		/// </summary>
		static readonly Type[] allowed = {
			typeof(SaveData), typeof(Dictionary<string, int>), typeof(Dictionary<string, float>), typeof(Dictionary<string, string>),
			typeof(KeyValuePair<string, int>), typeof(KeyValuePair<string, float>), typeof(KeyValuePair<string, string>),
			Type.GetType("System.Collections.Generic.GenericEqualityComparer`1[System.String]")
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			// A type outside allowed throws SerializationException, which Load catches and turns
			// into default(T).
			if (Array.IndexOf(allowed, type) < 0) throw new SerializationException("Not part of a save: " + typeName);
			return type;
		}
	}

	public static BinaryFormatter bf = new BinaryFormatter{Binder = new SaveDataBinder()};
	
	public static void SerializeSave(string prefKey, object serializableObject){
		MemoryStream memory = new MemoryStream();
		bf.Serialize(memory, serializableObject);
		string ser = Convert.ToBase64String(memory.ToArray());

		PlayerPrefs.SetString(prefKey, Encrypt(ser));
		
	}
	
	/// <summary>
	/// Tries the decrypted string first; Decrypt returns an empty string on failure, which gives an
	/// empty stream and an exception here. On any failure it falls back to reading the input as
	/// plain Base64, so an unencrypted save also loads. If both attempts fail it returns
	/// default(T), which is null for SaveData.
	/// </summary>
	public static T Load<T>(string serializedString, bool decrypt = true){
		try{
			MemoryStream memory = new MemoryStream(Convert.FromBase64String(decrypt? Decrypt(serializedString) : serializedString));
			return (T) bf.Deserialize(memory);
		}catch{
			try{
				MemoryStream memory = new MemoryStream(Convert.FromBase64String(serializedString));
				return (T) bf.Deserialize(memory);
			}catch{
				return default(T);
			}
		}
	}
	
	private static string Encrypt( string s ){
		UTF8Encoding utf8encoder = new UTF8Encoding();
		byte[] input = utf8encoder.GetBytes(s);
		// The key is 32 bytes, so 256 bits. The IV string is 16 ASCII characters, matching
		// RijndaelManaged's default 128-bit block; any other length makes CreateEncryptor throw.
		Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes (PasswordHash + Rand + PasswordHash2, Encoding.ASCII.GetBytes(SaltKey + Rand + SaltKey2));
		RijndaelManaged rijndaelCipher = new RijndaelManaged{Mode = CipherMode.CBC, Padding = PaddingMode.Zeros};
		ICryptoTransform transform = rijndaelCipher.CreateEncryptor(pdb.GetBytes(32), Encoding.ASCII.GetBytes(VIKey + Rand + VIKey2));
		
		using(MemoryStream memoryStream = new MemoryStream()){
			using(CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write)){
				cryptoStream.Write(input, 0, input.Length);
				cryptoStream.FlushFinalBlock();
				byte [] output = memoryStream.ToArray();
				cryptoStream.Close();
				return Convert.ToBase64String(output);

			}
		}
	}
	
	/// <summary>
	/// Decrypts without padding in one Read into a buffer as long as the input, then trims the zero
	/// bytes that Encrypt's zero padding added; any failure returns an empty string.
	/// </summary>
	private static string Decrypt( string s ){

		
		try{
			byte [] input = Convert.FromBase64String(s);
			Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes (PasswordHash + Rand + PasswordHash2, Encoding.ASCII.GetBytes(SaltKey + Rand + SaltKey2));
			RijndaelManaged rijndaelCipher = new RijndaelManaged{Mode = CipherMode.CBC, Padding = PaddingMode.None};
			ICryptoTransform transform = rijndaelCipher.CreateDecryptor(pdb.GetBytes(32), Encoding.ASCII.GetBytes(VIKey + Rand + VIKey2));
			
			MemoryStream memoryStream = new MemoryStream(input);
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read);
			byte[] output = new byte[input.Length];
			int decryptedCount = cryptoStream.Read(output, 0, output.Length);
			memoryStream.Close();
			cryptoStream.Close();
			return Encoding.UTF8.GetString(output, 0, decryptedCount).TrimEnd("\0".ToCharArray());
		}catch{
			return string.Empty;
		}
		
		
	}
	
	/// <summary>
	/// A missing savedata key means a first run, so it starts empty. A save that fails to load, or
	/// whose check1 names another device, is replaced by an empty SaveData. Dirty is set false
	/// last, so loading schedules no save.
	/// </summary>
	public static void InitData(){
		// First time initialization
		if (!PlayerPrefs.HasKey("savedata")){
			data = new SaveData();
		}else{
			// Load save file
			SaveData loaded = Load<SaveData>(PlayerPrefs.GetString("savedata"));
			if (loaded == null || (loaded.dataString.ContainsKey("check1") && loaded.dataString["check1"] != SystemInfo.deviceUniqueIdentifier))
			{
				data = new SaveData();
			}
			else
			{
				data = loaded;
			}
		}
		UpdatePlayer();
		
		Dirty = false;
		return;
	}
	
	/// <summary>
	/// Clears every PlayerPrefs key, not only savedata, and then the dictionaries; Dirty true makes
	/// the next Save write an empty save back.
	/// </summary>
	public static void DeleteAll(){
		PlayerPrefs.DeleteAll();
		
		if (data == null){
			InitData();
		}
		
		data.dataFloat.Clear();
		data.dataInt.Clear();
		data.dataString.Clear();
		
		Dirty = true;
	}
	
	
	public static void DeleteKey(string key){
		// Every accessor lowercases its key, so scoreHard and scorehard are one entry. Each value
		// type has its own dictionary, so one key can hold an int, a float and a string at once,
		// and this removes all three.
		key = key.ToLower();
		if (data == null){
			InitData();
		}
		
		data.dataFloat.Remove(key);
		data.dataInt.Remove(key);
		data.dataString.Remove(key);
		
		Dirty = true;
	}
	
	public static float GetFloat(string key, float defaultValue = 0){
		key = key.ToLower();
		if (data == null){
			InitData();
		}
		
		if (data.dataFloat.ContainsKey(key)){
			return data.dataFloat[key];
		}else{
			return defaultValue;
		}
	}
	
	
	
	public static int GetInt(string key, int defaultValue = 0){
		key = key.ToLower();
		if (data == null){
			InitData();
		}
		
		if (data.dataInt.ContainsKey(key)){
			return data.dataInt[key];
		}else{
			return defaultValue;
		}
	}
	
	public static string GetString(string key, string defaultValue = ""){
		key = key.ToLower();
		if (data == null){
			InitData();
		}
		
		if (data.dataString.ContainsKey(key)){
			return data.dataString[key];
		}else{
			return defaultValue;
		}
	}
	
	public static bool HasKey(string key){
		key = key.ToLower();
		if (data == null){
			InitData();
		}
		
		return data.dataInt.ContainsKey(key) || data.dataFloat.ContainsKey(key) || data.dataString.ContainsKey(key);
	}
	
	
	public static void Save(){
		if (data == null){
			InitData();
		}

		// Refreshing check1 right before serializing means a check1 brought in by Merge is
		// replaced by this device's identifier when written.
		UpdatePlayer();
		
		SerializeSave("savedata",data);
		PlayerPrefs.Save();
		Dirty = false;
	}
	
	
	
	
	
	public static void SetFloat(string key, float value){
		key = key.ToLower();


		if (data == null){
			InitData();
		}
		
		data.dataFloat[key] = value;
		
		Dirty = true;
	}
	
	public static void SetInt(string key, int value){
		key = key.ToLower();

		if (data == null){
			InitData();
		}

		// An unchanged int returns before Dirty is set, so it raises no OnSaveChange; SetFloat and
		// SetString always do.
		if (data.dataInt.ContainsKey(key))
		{
			if (data.dataInt[key] == value)
			{
				return;
			}
		}
		
		data.dataInt[key] = value;
		
		Dirty = true;
	}
	
	public static void SetString(string key, string value){
		key = key.ToLower();


		if (data == null){
			InitData();
		}
		
		data.dataString[key] = value;
		
		Dirty = true;
	}

	[Serializable]
	public class MergePrefsArray
	{
		public string key;
		public SaveDataMergePreference.Order order;
	}

	public class SaveDataMergePreference
	{

		public Dictionary<string, Order> preference;

		public SaveDataMergePreference()
		{
			preference = new Dictionary<string, Order>();
		}

		public SaveDataMergePreference(MergePrefsArray[] array)
		{
			preference = new Dictionary<string, Order>();
			foreach (var i in array)
			{
				preference.Add(i.key.ToLower(), i.order);
			}
		}

		public Order GetPreference(string key)
		{
			key = key.ToLower();
			if (preference == null) preference = new Dictionary<string, Order>();
			// An explicit entry wins. With no entry, a key such as level_x_scorenormal gets Max,
			// so a merge keeps the higher score.
			if (preference.ContainsKey(key)) return preference[key];
			// Default: level completion takes max value
			if (key.StartsWith("level_") || key.StartsWith("story_level_")) return Order.Max;
			return Order.Undefined;
		}


		//Preference order:
		//Min: take minimum value
		//Max: take maximum value
		public enum Order {Min, Max, TakeOther, RejectOther, Undefined}
		
	}

	public static SaveDataMergePreference prefs = new SaveDataMergePreference();

	/// <summary>
	/// Expects data to be loaded already, since this does not call InitData. For a key on both
	/// sides, Min and Max keep the smaller or larger value, RejectOther keeps the local one, and
	/// TakeOther or Undefined take the other's. A key found only in other is added unless it is
	/// RejectOther. Strings have no Min or Max, so those are overwritten too.
	/// </summary>
	public static void Merge(SaveData other)
	{
		if (other == null) return;

		if (other.dataString.ContainsKey("check2") && other.dataString["check2"] != Social.localUser.id)
			return;

		foreach (KeyValuePair<string, float> pair in other.dataFloat)
		{
			// Check if we have the same key. If so, then use the merge preferences
			if (data.dataFloat.ContainsKey(pair.Key))
			{
				switch(prefs.GetPreference(pair.Key))
				{
					case SaveDataMergePreference.Order.Min:
						data.dataFloat[pair.Key] = Mathf.Min(data.dataFloat[pair.Key], other.dataFloat[pair.Key]);
						break;
					case SaveDataMergePreference.Order.Max:
						data.dataFloat[pair.Key] = Mathf.Max(data.dataFloat[pair.Key], other.dataFloat[pair.Key]);
						break;
					case SaveDataMergePreference.Order.RejectOther:
						break;
					default:
						// Default: overwrite
						data.dataFloat[pair.Key] = pair.Value;
						break;
				}
			}
			else
			{
				if (prefs.GetPreference(pair.Key) != SaveDataMergePreference.Order.RejectOther)
					data.dataFloat[pair.Key] = pair.Value;
			}
		}
		foreach (KeyValuePair<string, int> pair in other.dataInt)
		{
			// Check if we have the same key. If so, then use the merge preferences
			if (data.dataInt.ContainsKey(pair.Key))
			{
				switch(prefs.GetPreference(pair.Key))
				{
					case SaveDataMergePreference.Order.Min:
						data.dataInt[pair.Key] = Mathf.Min(data.dataInt[pair.Key], other.dataInt[pair.Key]);
						break;
					case SaveDataMergePreference.Order.Max:
						data.dataInt[pair.Key] = Mathf.Max(data.dataInt[pair.Key], other.dataInt[pair.Key]);
						break;
					case SaveDataMergePreference.Order.RejectOther:
						break;
					default:
						// Default: overwrite
						data.dataInt[pair.Key] = pair.Value;
						break;
				}
			}
			else
			{
				if (prefs.GetPreference(pair.Key) != SaveDataMergePreference.Order.RejectOther)
					data.dataInt[pair.Key] = pair.Value;
			}
		}
		foreach (KeyValuePair<string, string> pair in other.dataString)
		{
			// Check if we have the same key. If so, then use the merge preferences
			if (data.dataString.ContainsKey(pair.Key))
			{
				switch(prefs.GetPreference(pair.Key))
				{
				case SaveDataMergePreference.Order.RejectOther:
					break;
				default:
					// Default: overwrite
					data.dataString[pair.Key] = pair.Value;
					break;

				}
			}
			else
			{
				if (prefs.GetPreference(pair.Key) != SaveDataMergePreference.Order.RejectOther)
					data.dataString[pair.Key] = pair.Value;

			}
		}

		// Set even when nothing changed, so every merge leads to a save.
		Dirty = true;
	}

	public static void PrepareICloudMerge(string data)
	{
		iCloudMerge = data;
	}

	public static void MergeICloud()
	{

		// Strings of 10 characters or fewer are ignored and kept; a longer one is used once and
		// then set to null. Load catches its own errors, so this catch covers exceptions from
		// Merge.
		if (iCloudMerge != null && iCloudMerge.Length > 10)
		{

			try
			{
				Merge(Load<SaveData>(iCloudMerge));
			}
			catch(Exception e)
			{
				Debug.LogWarning("Error icloud merge " + e.Message);
			}
			iCloudMerge = null;
		}
	}

}
