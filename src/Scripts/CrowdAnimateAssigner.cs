/*
 * On Start, adds an AnimatedTextureUV to each object returned by
 * FindChildrenByPartialName("crowd") that has a MeshRenderer. Each one gets a 7-column, 4-row,
 * 14-frame sheet with a random starting frame, and its row is set to 0 or 2 when its name contains
 * "top" or "btm".
 */
using System.Linq;
using UnityEngine;


public class CrowdAnimateAssigner : MonoBehaviour
{  
    // Use this for initialization
    void Start()
    {
        int numRows = 4,
            numCols = 7,
            numFrames = 14;
        
        GameObject[] objs = gameObject.FindChildrenByPartialName("crowd");
        
        foreach(GameObject gmObj in objs)
        {  
            if(gmObj.GetComponent<MeshRenderer>() == null)
                continue;
            
            AnimatedTextureUV animatedTexture = gmObj.AddComponent<AnimatedTextureUV>();
            
            // The integer Range excludes its upper bound, so the offset is 0 to 13.
            int offset = UnityEngine.Random.Range(0, numFrames);
            animatedTexture.Init(numCols, numRows, numFrames, 16, offset, 0);
            
            if(gmObj.name.Contains("top"))
                animatedTexture.rowNumber = 0;
            else if(gmObj.name.Contains("btm"))
                animatedTexture.rowNumber = 2;
        }
    }
}
