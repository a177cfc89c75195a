// Replacement for the uGameDB store client: a Bucket's Set keeps the value as the JSON text that
// Jboy's codec for its type writes, in the in-memory database stand-in (StandIns.GameDatabaseStandIn);
// Get answers with a GetRequest that completes on the next frame (UnityEngine.Host.BeforeFrame), as
// the database's reply would arrive. A request can be yielded in a coroutine: it is an IEnumerator
// that runs until the request is done.
using System;
using System.Collections;
using StandIns;

namespace uGameDB
{
	public enum Encoding
	{
		Json
	}

	public class Bucket
	{
		readonly string name;

		public Bucket(string name)
		{
			this.name = name;
		}

		public void Set(string key, object value, Encoding encoding)
		{
			GameDatabaseStandIn.Store(name, key, Jboy.Json.WriteObject(value));
		}

		public GetRequest Get(string key)
		{
			var request = new GetRequest();
			string bucket = name;
			GameDatabaseStandIn.Post(() => request.Complete(GameDatabaseStandIn.Read(bucket, key)));
			return request;
		}
	}

	public class GetRequest : IEnumerator
	{
		string json;

		internal GetRequest()
		{
		}

		public bool isDone { get; private set; }

		/// <summary>Done without a value: the key was not in the bucket.</summary>
		public bool hasFailed { get; private set; }

		internal void Complete(string json)
		{
			this.json = json;
			hasFailed = json == null;
			isDone = true;
		}

		/// <summary>The stored value, decoded by Jboy's codec for T.</summary>
		public T GetValue<T>()
		{
			if (!isDone)
				throw new InvalidOperationException("uGameDB: the request is not done yet");
			if (hasFailed)
				throw new InvalidOperationException("uGameDB: the request failed: key not found");
			return Jboy.Json.ReadObject<T>(json);
		}

		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return !isDone; }
		void IEnumerator.Reset() { }
	}
}
