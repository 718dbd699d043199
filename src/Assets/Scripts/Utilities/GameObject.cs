using UnityEngine;
using System.Collections.Generic;

public static class GameObjectExtensions
{
	//----------------------------------------------
	// UTILITIES FOR FINDING OBJECTS AND PARENTS
	//----------------------------------------------

	public static GameObject Parent(this MonoBehaviour m)
	{
		return m.gameObject.Parent();
	}

	/// <summary>
	/// Fails on a root object, whose parent is null.
	/// </summary>
	public static GameObject Parent(this GameObject g)
	{
		return g.transform.parent.gameObject;
	}
	
	public static GameObject GetRoot(this GameObject g)
	{
		if ( (g.transform.parent == null) )
		{
			return g;
		}
		else
		{
			return GetRoot(g.transform.parent.gameObject);
		}
	}	
	
	// Find anywhere in hierachy
	public static GameObject FindByName(string name)
	{
		return GameObject.Find(name);
	}
	
	public static GameObject[] FindAllThatStartWith(string prefix)
	{
		List<GameObject> list = new List<GameObject>();
		// FindObjectsOfType skips inactive objects.
		GameObject[] objects = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach(GameObject g in objects)
		{
			if(g.name.StartsWith(prefix))
			{
				list.Add(g);
			}
		}
		return list.ToArray();
	}

	// Find only at root
	public static GameObject FindRootByName(string name)
	{
		// The leading "/" limits the search to root objects.
		return GameObject.Find("/"+name);
	}

	// Find child by name, or null if not found
	public static GameObject FindChildByName(this GameObject g, string partName)
	{
		// Depth-first search. Each child is checked before its descendants, and the first match
		// wins.
		for (int i=0; i<g.transform.childCount; i++)
		{
			GameObject child = g.transform.GetChild(i).gameObject;
			if (child.name == partName) return child;

			GameObject r = FindChildByName (child, partName);
			if (r != null) return r;
		}
		return null;
	}
	
	public static void ResetTransform(this GameObject g)
	{
		g.transform.localPosition = Vector3.zero;
		g.transform.localRotation = Quaternion.identity;
		g.transform.localScale = Vector3.one;
	}
	
	public static void RemoveChild(this GameObject g, string partName)
	{
		// remove child named 'partName' from children of g
		GameObject child = g.FindChildByName(partName);
		if(child != null)
		{
			// Destroy isn't allowed in edit mode. In play mode it is deferred, so the child stays
			// findable until the frame ends.
			if(Application.isPlaying)
			{
				GameObject.Destroy(child);
			}
			else
			{
				GameObject.DestroyImmediate(child);
			}
		}
	}

	// Find direct child by name, or null if not found
	public static GameObject FindImmediateChildByName(this GameObject g, string partName)
	{
		for (int i=0; i<g.transform.childCount; i++)
		{
			GameObject child = g.transform.GetChild(i).gameObject;
			if (child.name == partName) return child;
		}
		return null;
	}

	public static string HierachyPathName(this GameObject g)
	{
		Transform t = g.transform;
		string path = t.name; // start at end

		// Builds the path from the root down, for example "UI/Panel/Button".
		while (t != g.transform.root) {
			t = t.parent;
			path = t.name+"/"+path;
		}
		return path;
	}

	//-------------------------------
	// GAMEOBJECT DEPENDENCY HELPERS
	//-------------------------------
	// tag that identifies parent of dependant children to destroy once a child sensor entry has an object instantiated over it
	private const string HAS_DEPENDENCY_TAG = "HasDependency";

	// To create hierarchies, we have to use the instances Destroy within lookups.
	// If we try to use FindChild at global GameObject.Find time, we will only find the object by path
	// Instead, we have to go hunting after the parent is instantiated
	// And, instead of depending upon the nice lookups, we must instead rely upon unique instance IDs and them being
	// hung on the instantiated object
	public static int HasDependency(this GameObject g)
	{
		// The tag must be defined in the project, and any existing tag is overwritten. Instance
		// IDs only hold for the current session.
		g.tag = HAS_DEPENDENCY_TAG;
		return g.GetInstanceID();
	}
	
	// Here is the lookup
	public static GameObject FindDependency(int instanceID)
	{
		// Only active tagged objects are found.
		GameObject[] gos = GameObject.FindGameObjectsWithTag(HAS_DEPENDENCY_TAG);
		foreach(GameObject go in gos)
		{
			if(go.GetInstanceID() == instanceID)
			{
				return go;
			}
		}
		return null;
	}
		
	//-------------------------------
	// GAMEOBJECT INSTANTIATION HELPERS
	//-------------------------------
	public static GameObject Instantiate(this GameObject g)
	{
		GameObject go = GameObject.Instantiate(g) as GameObject;
		if(go != null)
		{
			// Keeps the source name instead of Unity's "(Clone)" suffix.
			go.name = g.name;
		}
		return go;
	}
	
	// Copy the transform of other to this
	public static void CopyTransform(this GameObject g, Transform other)
	{
		// The parent is set first, so the copied localScale is relative to the same parent as
		// other's.
		g.transform.parent = other.parent;
		g.transform.position = other.position;
		g.transform.rotation = other.rotation;
		g.transform.localScale = other.localScale;
	}
	
	// Locate this at other's transform, but leave the parent alone
	public static void LocateAt(this GameObject g, Transform other)
	{
		// The parent is kept, so the copied localScale gives a different world scale under a
		// differently scaled parent.
		g.transform.position = other.position;
		g.transform.rotation = other.rotation;
		g.transform.localScale = other.localScale;
	}
	
	public static void CopyTransform(this GameObject g, GameObject other)
	{
		CopyTransform(g, other.transform);
	}
	
	public static void LocateAt(this GameObject g, GameObject other)
	{
		LocateAt(g, other.transform);
	}
	
	//-------------------------------
	// GAMEOBJECT COLLIDER HELPERS
	//-------------------------------

	public static bool HasMesh(this GameObject g)
	{
		return g.GetComponent<MeshFilter>() != null ||
			g.GetComponent<MeshRenderer>() != null ||
			g.GetComponent<SkinnedMeshRenderer>() != null;
	}

	public static void AddMeshColliders(this GameObject g, bool bConvex)
	{
		if (g.HasMesh())
		{
			// Every mesh object in the subtree gets a collider and a kinematic Rigidbody. Calling
			// this again adds more.
			MeshCollider mc = g.AddComponent<MeshCollider>();
			mc.convex = bConvex;
			var r = g.AddComponent<Rigidbody>();
			r.isKinematic = true;
		}
		for (int i=0; i<g.transform.childCount; i++)
		{
			GameObject child = g.transform.GetChild(i).gameObject;
			child.AddMeshColliders(bConvex);
		}
	}
	
	public static void AddBoxColliders(this GameObject g)
	{
		if (g.HasMesh())
		{
			g.AddComponent<BoxCollider>();
			var r = g.AddComponent<Rigidbody>();
			r.isKinematic = true;
		}
		for (int i=0; i<g.transform.childCount; i++)
		{
			GameObject child = g.transform.GetChild(i).gameObject;
			child.AddBoxColliders();
		}
	}
	
	public static void StealNonMeshColliders(this GameObject g, GameObject other)
	{
		// take the non-mesh colliders from 'other' and reparent them to 'g'
		List<GameObject> toReparent = new List<GameObject>();
		for (int i=0; i<other.transform.childCount; i++)
		{
			GameObject otherChild = other.transform.GetChild(i).gameObject;

			GameObject thisChild = null;
			// Try the same index first, then fall back to a name lookup.
			if (g.transform.childCount > i)
			{
				// Don't trust that the other guy will have the same hierarchy as 'this'
				thisChild = g.transform.GetChild(i).gameObject;
				if (thisChild.name != otherChild.name) thisChild = null;
			}

			if (thisChild == null) 
			{
				thisChild = g.FindImmediateChildByName(otherChild.name);
			}

			if (thisChild != null)
			{
				thisChild.StealNonMeshColliders(otherChild);
			}
			else if (otherChild.collider != null && otherChild.collider.GetType() != typeof(MeshCollider))
			{
				toReparent.Add(otherChild);
			}
		}
		// Reparenting happens after the loop, since moving children earlier would shift other's
		// child indices.
		foreach(GameObject go in toReparent)
		{
			go.transform.parent = g.transform;
		}
	}
	
	//-------------------------------
	// GAMEOBJECT CHILD LOOKUP HELPERS
	//-------------------------------

	public static GameObject[] FindChildrenByNameStart(this GameObject me, string nameStart)
	{
		GameObject[] objs = me.FindChildren();
		List<GameObject> found = new List<GameObject>();
		foreach(GameObject obj in objs)
		{
			if(obj.name.StartsWith(nameStart))
			{
				found.Add(obj);
			}
		}
		return found.ToArray();
	}
	
	public static GameObject[] FindChildrenByPartialName(this GameObject me, string namePart)
	{
		GameObject[] objs = me.FindChildren();
		List<GameObject> found = new List<GameObject>();
		foreach(GameObject obj in objs)
		{
			if(obj.name.Contains(namePart))
			{
				found.Add(obj);
			}
		}
		return found.ToArray();
	}
	
	public static GameObject[] FindChildren(this GameObject g)
	{
		List<GameObject> children = new List<GameObject>();
		for (int i=0; i<g.transform.childCount; i++)
		{
			GameObject child = g.transform.GetChild(i).gameObject;
			children.Add(child);
			// Preorder over all descendants. g itself is not included.
			children.AddRange(child.FindChildren());
		}
		return children.ToArray();
	}	
}
