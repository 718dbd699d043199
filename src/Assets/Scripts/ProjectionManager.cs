/*
 * A lazily created plain-class singleton that gives each chain of GraffitiWall surfaces its own
 * copies of the head's material and lays one continuous texture across the chain. Heads are active
 * children of the "GraffitiWalls" object that are flagged m_IsFirst, and each head is followed
 * through m_NextSurface.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;

/// <summary>
/// This Singleton class is responsible for managing the GraffitiWalls.
/// </summary>
public class ProjectionManager {

  private static ProjectionManager _instance = null;
  public static ProjectionManager Instance {
    get {
      if (_instance == null) {
        _instance = new ProjectionManager();
      }
      return _instance;
    }
  }

  // Use this for initialization
  void Start () {
    SetupGraffitiWalls();
	}
  private GameObject[] FindGraffitiWallHead() {
    List<GameObject> list = new List<GameObject>();
    GameObject parent = GameObject.Find("GraffitiWalls");
    if (parent) {
      int childCount = parent.transform.childCount;    
      for (int i = 0; i < childCount; ++i) {
        GameObject obj = parent.transform.GetChild(i).gameObject;
        if (obj.active) {
          if (obj.GetComponent<GraffitiWall>().m_IsFirst) {
            list.Add(obj);
          }
        }
      }
      // Returns null when no "GraffitiWalls" object exists, and an empty array when it has no
      // active heads.
      return list.ToArray();
    }
    return null;
  }
  public void SetupGraffitiWalls() {
    GameObject[] array = FindGraffitiWallHead();
    if (array == null) {
      return;
    }
    for (int i = 0; i < array.Length; ++i) {
      GameObject obj = array[i];
      Material srcMat = obj.renderer.sharedMaterial;
      float scaleFactor = obj.GetComponent<GraffitiWall>().scaleFactor;
      float offsetX = 0f;
      while (obj) {
        GraffitiWall graf = obj.GetComponent<GraffitiWall>();
        // The texture scale keeps texels square, and offsetX grows by each surface's x scale so
        // the texture continues where the previous surface stopped. For example, with a factor of
        // 1, a 2×1 surface gets scale (1, 0.5) and moves the offset by 1. A following 1×2 surface
        // gets (0.5, 1) and moves it by 0.5.
        float aspect = Mathf.Abs(obj.transform.localScale.y / obj.transform.localScale.x);
        graf.renderer.sharedMaterial = new Material(srcMat);
        float tempScale = 0f;
        if (aspect > 1.0f) {
          graf.renderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(scaleFactor / aspect, scaleFactor));
          tempScale = scaleFactor / aspect;
        } else {
          graf.renderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(scaleFactor, scaleFactor * aspect));
          tempScale = scaleFactor;
        }
        graf.renderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(offsetX, 0f));
        graf.renderer.enabled = graf.m_Visible;
        offsetX += Mathf.Abs(tempScale);
        obj = graf.m_NextSurface;
      }
    }
  }
	// Update is called once per frame
	private void Update () {
  }
}
