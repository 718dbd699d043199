/*
 * Passes a trigger entry by an object whose name starts with "BALL", in any case, to the parent
 * SoccerNet along with this layer's GoalLayerIndex.
 */
using UnityEngine;
using System.Runtime;

public class GoalLayer : MonoBehaviour {
    public int GoalLayerIndex;
    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.name.ToUpper().StartsWith("BALL")) {
            GameObject parent = transform.parent.gameObject;
            if (parent) {
                SoccerNet net = parent.GetComponent<SoccerNet>();
                net.OnBallInGoalLayer(GoalLayerIndex);
            }
        }
    }
}
