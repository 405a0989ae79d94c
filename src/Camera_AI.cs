/*
 * Moves this object along a parent's children with one chained tween. It snaps to the first child,
 * then eases position and rotation to each next child in order, and logs once the chain finishes.
 */
using UnityEngine;
using Holoville.HOTween;
 
public class Camera_AI : MonoBehaviour {
	
	Sequence currentSeq;
	
	public void OnSequenceCompleted() {
		Debug.Log("End of the camera animation");
	}
	
	public void OnEngageSequence(Transform tParent) {
		if(tParent == null) {
			return;
		}
		currentSeq = new Sequence(new SequenceParms());
		for (int i=0; i < tParent.childCount; i++) {
			Transform target = tParent.GetChild(i).transform;
			
			if(i == 0) {
				transform.position = target.position;
				transform.rotation = target.rotation;
			}
			else {
				Transform prevTarget = tParent.GetChild(i - 1).transform;
				
				float distance = Vector3.Distance(prevTarget.position, target.position);
				// Duration is distance over 3, so a gap of 6 units takes 2 seconds.
				float tTime = distance / 3.0f;
				currentSeq.Append(HOTween.To(transform, tTime, new TweenParms()
					.Prop("position", target.position)
					.Ease(EaseType.EaseInExpo)
					.Prop("rotation", target.rotation)
					)
				);
			}
		}
		
		currentSeq.AppendCallback(OnSequenceCompleted);
		currentSeq.Play();
	}
}
