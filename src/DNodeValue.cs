/*
 * Holds a DisplacementNode and an untyped distance; Start and Update are empty.
 */
using UnityEngine;

public class DNodeValue : MonoBehaviour 
{
	public DisplacementNode node;
	public object distance;

	void Start () 
	{
		
	}

	void Update () 
	{

	}
}
