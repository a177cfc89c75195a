	using UnityEngine;
	/// <summary>
	/// Pairs a KNode with a distance.
	/// </summary>
	public class TPNodeDistanceEntry {
		public KNode node;
		public float distance;
		
		// Use this for initialization
		void Start (){
		}
		
		// Update is called once per frame
		void Update (){
		}
	}
