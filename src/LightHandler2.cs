/*
 * Declares an empty class deriving from uLink.MonoBehaviour, adding no members.
 */
using UnityEngine;

public class LightHandler2 : uLink.MonoBehaviour {
}
