using UnityEngine;

/// <summary>
/// Two-bone IK for one arm: bends the upper arm and forearm so the hand reaches a target (a hand
/// attachment on the weapon), blended with the animated pose by weightPos, and turns the hand to
/// the target's rotation by weightRot.
/// </summary>
[System.Serializable]
public class IKArmSolver
{
	// Bone paths under the character's root object, e.g. "bones/Root/SpineA/SpineB/SpineC/LeftArm",
	// ".../LeftArm/LeftForearm", ".../LeftArm/LeftForearm/LeftHand"
	public string upperArmPath = "";
	public string forearmPath = "";
	public string handPath = "";
	
	public float weightPos = 1.0f;
	public float weightRot = 1.0f;
	
	Transform upperArm;
	Transform forearm;
	Transform hand;
	Transform target;
	
	public void Init(Transform characterRoot, Transform handTarget)
	{
		upperArm = FindBone(characterRoot, upperArmPath);
		forearm = FindBone(characterRoot, forearmPath);
		hand = FindBone(characterRoot, handPath);
		target = handTarget;
	}
	
	// An unset path finds nothing, so the arm is left as animated
	static Transform FindBone(Transform root, string path)
	{
		if (root == null || string.IsNullOrEmpty(path))
		{
			return null;
		}
		
		return root.Find(path);
	}
	
	public void Solve()
	{
		if (upperArm == null || forearm == null || hand == null || target == null)
		{
			return;
		}
		
		Vector3 shoulder = upperArm.position;
		Vector3 elbow = forearm.position;
		Vector3 goal = Vector3.Lerp(hand.position, target.position, weightPos);
		
		float upperLength = (elbow - shoulder).magnitude;
		float lowerLength = (hand.position - elbow).magnitude;
		Vector3 toGoal = goal - shoulder;
		
		if (upperLength > 0.0001f && lowerLength > 0.0001f && toGoal.sqrMagnitude > 0.00000001f)
		{
			// Out of reach is stretched straight toward the goal, too near folds the arm
			float reach = Mathf.Clamp(toGoal.magnitude, Mathf.Abs(upperLength - lowerLength) + 0.0001f, upperLength + lowerLength - 0.0001f);
			Vector3 dir = toGoal.normalized;
			
			// The elbow keeps bending the way it bends now; a straight arm bends down
			Vector3 bend = (elbow - shoulder) - dir * Vector3.Dot(elbow - shoulder, dir);
			if (bend.sqrMagnitude < 0.00000001f)
			{
				bend = Vector3.down - dir * Vector3.Dot(Vector3.down, dir);
				if (bend.sqrMagnitude < 0.00000001f)
				{
					bend = Vector3.forward - dir * Vector3.Dot(Vector3.forward, dir);
				}
			}
			bend.Normalize();
			
			// Law of cosines: where along the shoulder-goal line the elbow is, and how far off it
			float along = (upperLength * upperLength - lowerLength * lowerLength + reach * reach) / (2.0f * reach);
			float off = Mathf.Sqrt(Mathf.Max(0.0f, upperLength * upperLength - along * along));
			Vector3 newElbow = shoulder + dir * along + bend * off;
			
			// Turn the upper arm to the new elbow, then the forearm to the goal
			upperArm.rotation = Quaternion.FromToRotation(elbow - shoulder, newElbow - shoulder) * upperArm.rotation;
			forearm.rotation = Quaternion.FromToRotation(hand.position - forearm.position, goal - forearm.position) * forearm.rotation;
		}
		
		hand.rotation = Quaternion.Slerp(hand.rotation, target.rotation, weightRot);
	}
}
