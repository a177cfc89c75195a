// Stand-in for the uGameDB database server: buckets of JSON texts in memory, kept for the process
// (Clear empties them). The client's requests are answered on the next frame (Host.BeforeFrame).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
	public static class GameDatabaseStandIn
	{
		static readonly Dictionary<string, string> texts = new Dictionary<string, string>();
		static readonly List<Action> pending = new List<Action>();

		/// <summary>The JSON text stored in that bucket under that key, or null.</summary>
		public static string Read(string bucket, string key)
		{
			string json;
			return texts.TryGetValue(bucket + "\n" + key, out json) ? json : null;
		}

		public static void Clear()
		{
			texts.Clear();
			pending.Clear();
		}

		internal static void Store(string bucket, string key, string json)
		{
			texts[bucket + "\n" + key] = json;
		}

		internal static void Post(Action reply)
		{
			pending.Add(reply);
			Host.BeforeFrame -= Deliver;
			Host.BeforeFrame += Deliver;
		}

		static void Deliver()
		{
			var now = pending.ToArray();
			pending.Clear();
			foreach (var reply in now)
				reply();
		}
	}
}
