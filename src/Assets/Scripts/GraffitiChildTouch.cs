/*
 * Passes touches to the parent's TSGraffitiObject, so touching this child counts as touching the
 * parent. The child is left out of ball trajectory prediction.
 */
using UnityEngine;
using System.Runtime;

public class GraffitiChildTouch : TSGraffitiObject {
    protected override void OnStart() {
        base.OnStart();
        m_InfluenceBallTrajectoryPrediction = false;
    }
    protected override void OnGraffitiTouched() {
        GameObject parent = null;
        
        parent = transform.parent.gameObject;
        if (parent) {
            TSGraffitiObject grfObj = parent.GetComponent<TSGraffitiObject>();
            if (grfObj) {
                grfObj.GraffitiTouched();
            }
        }
    }
}
