/*
 * Stores a player's rank as JSON in the uGameDB bucket "player-account", keyed by the lobby
 * account id. The JSON codec is registered once, on first use by Commit or GetPlayerAccount. It
 * writes and reads an object holding the single field rank.
 */
using uGameDB;
using Jboy;
using uLobby;
using UnityEngine;

public class PlayerAccount
{
	public int Rank { get { return rank; } }

	public void Commit()
	{
		if (!CodecsRegistered)
			RegisterCodecs();
		
		// Uses the account given to the public constructor, since that account's id is the key.
		PlayerBucket.Set(account.id.value, this, Encoding.Json);		
	}
	
	public static GetRequest GetPlayerAccount(IAccount account)
	{
		if (!CodecsRegistered)
			RegisterCodecs();
		
		return PlayerBucket.Get(account.id.value);
	}
	
	public static void RegisterCodecs()
	{
		if (!CodecsRegistered)
		{
			Json.AddCodec<PlayerAccount>(JsonDeserializer, JsonSerializer);
			CodecsRegistered = true;
		}		
	}
	
	public static void JsonSerializer(JsonWriter writer, object instance)
	{
		PlayerAccount account = (PlayerAccount)instance;
		
		writer.WriteObjectStart();
		
		writer.WritePropertyName("rank");
		writer.WriteNumber(account.rank);
		
		writer.WriteObjectEnd();
	}
	
	public static object JsonDeserializer(JsonReader reader)
	{
		PlayerAccount account = new PlayerAccount();
		reader.ReadObjectStart();
		
		reader.ReadPropertyName("rank");
		// The reader expects rank as the first and only property of the object.
		account.rank = (int)reader.ReadNumber();
		
		reader.ReadObjectEnd();
		return account;
	}

	static Bucket PlayerBucket = new Bucket("player-account");
	static bool CodecsRegistered = false;
	private IAccount account;
	private int rank;
	
	public PlayerAccount(IAccount a, int r)
	{
		account = a;
		rank = r;
	}
	
	/// <summary>
	/// Used only by JsonDeserializer, which fills in rank afterwards.
	/// </summary>
	private PlayerAccount()
	{
	}
}
