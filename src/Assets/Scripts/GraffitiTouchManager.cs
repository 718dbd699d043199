/*
 * Turns screen touches into graffiti touches. On touch start it notifies TrickShot, and only when
 * gameplay touches are handled does it cast a camera ray against layer 12 alone. The hit object
 * receives GraffitiTouched and is remembered, so that the matching touch end can call EndTouch on
 * it.
 */
using UnityEngine;
using System.Runtime;

public class GraffitiTouchManager : RBObject {
  private static GraffitiTouchManager _instance = null;
  public static GraffitiTouchManager Instance {
    get {
      if (_instance == null) {
        // The singleton is looked up lazily as a component of TrickShot's environment object, not
        // created.
        _instance = TrickShot.Instance.environment.GetComponent<GraffitiTouchManager>();
      }
      return _instance;
    }
  }

  private GameObject touchedObject;

  protected override void OnStart() {
    ListenToInput();
    base.OnStart();
  }

  protected override void OnTouchStart(Vector2 screenPos) {
    base.OnTouchStart(screenPos);

    TrickShot.Instance.OnScreenTapped();
    if (!TrickShot.Instance.HandleGamePlayTouchEvents())
    {
      return;
    }
 
    Ray ray = Camera.mainCamera.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
    RaycastHit hit;

    hit = new RaycastHit();
    if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 12))
    {
      touchedObject = hit.collider.gameObject;
      TSGraffitiObject grfObj = touchedObject.GetComponent<TSGraffitiObject>();
      if (grfObj) {
        grfObj.GraffitiTouched();
      }
    }    
	}
	
  protected override void OnTouchEnd(Vector2 screenPos) {
    base.OnTouchEnd(screenPos);
    if (touchedObject) {
      TSGraffitiObject grfObj = touchedObject.GetComponent<TSGraffitiObject>();
      if (grfObj) {
        grfObj.EndTouch(screenPos);
      }
    }
    // Cleared after every release, so a later touch end with no hit sends nothing.
    touchedObject = null;
  }

  protected override void OnDestroy() {
    touchedObject = null;
    base.OnDestroy();
  }
	
	
}
