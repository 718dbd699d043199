/*
 * Finds the UIToolkit this object draws with at start. It takes it from the nearest ancestor that
 * has one, or, when useParentToolkit is off or there is no parent, from a scene object named by
 * toolkitName.
 */
using System;
using UnityEngine;

public class UIToolkitChild : MonoBehaviour
{
    public UIToolkit toolkit;
    public string toolkitName;
    public bool useParentToolkit = true;

    void Start()
    {
        SetToolkit();
    }

    public void SetToolkit()
    {
        if (useParentToolkit && this.transform.parent != null)
        {
            GameObject parent = this.transform.parent.gameObject;
            // Walks up from the direct parent until a toolkit is found or the root has been
            // checked; a toolkit already set in the inspector skips the walk.
            while (this.toolkit == null)
            {
                if (parent == null)
                {
                    break;
                }

                this.toolkit = parent.GetComponent<UIToolkit>();

                if (parent.transform.parent == null)
                {
                    break;
                }
                parent = parent.transform.parent.gameObject;
            }
        }
        else if (toolkitName != null)
        {
            GameObject obj = GameObject.Find(toolkitName);
            if (obj == null)
            {
                Debug.LogError("For " + this.gameObject.name + " cannot find UIToolkit Object:" + toolkitName);
            }
            else
            {
                this.toolkit = obj.GetComponent<UIToolkit>();
            }


        }

    }



    protected void OnDestroy() 
    {
        toolkit = null;
        toolkitName = null;
    }
}
