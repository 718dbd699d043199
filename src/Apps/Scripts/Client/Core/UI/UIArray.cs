/*
 * Clones a template GameObject itemCount times and initializes each clone by sending it
 * "InitArrayItem" with its index and the total count. Awake resolves the template and starts the
 * reset coroutine. The coroutine first destroys earlier clones, then creates new ones. A frame
 * later it re-enables their UI elements and components and parents them beside the template. It
 * then calls InitArray once per frame until arrayInited is true. The items, itemsInited and
 * arrayInited fields are shared by the coroutine, InitArray, Clear and OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class UIArray : MonoBehaviour
{
    public GameObject itemTemplate;
	[HideInInspector]
	public string itemTemplateName;

    public int itemCount;
	public int itemTemplateInstanceID = 0;

    public GameObject[] items;

    public bool[] itemsInited;

    public bool arrayInited;


    public struct UIItem
    {
        public int index;
        public int count;

        public UIItem(int index, int count)
        {
            this.index = index;
            this.count = count;
        }
    }

	private void Awake()
	{

		// With no template reference but a recorded name, the template is fetched by its stored
		// instance ID; with a reference, its ID and name are recorded instead.
		if(itemTemplate == null && itemTemplateName != string.Empty)
		{
			itemTemplate = GameObjectExtensions.FindDependency(itemTemplateInstanceID);
		}
		else if(itemTemplate != null)
		{
			itemTemplateInstanceID = GameObjectExtensions.HasDependency(itemTemplate);
			itemTemplateName = itemTemplate.name;
		}

		Reset();
	}
	
	
    private void InitItem(int itemIndex)
    {
        // SendMessage reaches any component on the clone that defines InitArrayItem; the UIItem
        // tells it its position and the array size.
        items[itemIndex].SendMessage("InitArrayItem", new UIItem(itemIndex, itemCount));
        itemsInited[itemIndex] = true;
    }

    /// <summary>
    /// arrayInited becomes true only when no item needed initializing during this call. With
    /// itemCount 3, the first call initializes all three and leaves it false; the next call finds
    /// all three done and sets it true. With itemCount 0 the first call sets it true.
    /// </summary>
    public void InitArray()
    {
        int i = 0;
        bool allInited = true;
                
        foreach (bool inited in itemsInited)
        {
            if(!inited)
            {
                allInited = false;
                InitItem(i);
            }
            ++i;
        }
        
        arrayInited = allInited;
    }

    public void Reset()
    {
		StartCoroutine(ResetCoroutine());
    }

	public IEnumerator ResetCoroutine()
	{
		Clear();
		
		// Both arrays are rebuilt on every reset so their lengths match the current itemCount.
		items = new GameObject[itemCount];
		itemsInited = new bool[itemCount];
		
		for (int iItem = 0; iItem < itemCount; ++iItem)
		{
			items[iItem] = (GameObject) GameObject.Instantiate(itemTemplate);
		}
		
		// KLUDGE: Something is still causing elements to be hidden, at least every fourth item.
		yield return null;
		
		for (int iItem = 0; iItem < itemCount; ++iItem)
		{
			// Enable
			UIElement[] elts = items[iItem].GetComponentsInChildren<UIElement>();
			foreach (UIElement elt in elts)
			{
				if (elt != null)
				{
					elt.wasDisabled = false;
				}
			}
			// Each clone becomes a sibling of the template under the template's parent.
			items[iItem].transform.parent = itemTemplate.transform.parent;
			
			// only update position if the cloned item doesnt have anchor
			UIAnchor anchor = items[iItem].GetComponent <UIAnchor>( );
			// A clone with a UIAnchor keeps its position so the anchor can place it.
			if ( anchor == null )
				items[iItem].transform.localPosition = Vector3.zero;
			
			Utility.EnableComponentsInChildren(items[iItem], true);
			
			
			// Marks every clone as pending, so the InitArray loop below sends it the init message.
			itemsInited[iItem] = false;
		}
		
		yield return null;
		
		while (!arrayInited)
		{
			InitArray();
			
			yield return null;
		}
	}

	/// <summary>
	/// Clear this instance's content.
	/// </summary>
	private void Clear()
	{
		// Destroy Game Objects first
		if(items != null) // items is set to null OnDestroy
		{
			for(int i=0;i<items.Length;i++)
			{
				GameObject.Destroy(items[i]);
			}	
		}
		
		items = null;
		itemsInited = null;
		arrayInited = false;
	}

	protected void OnDestroy()
	{
		Clear();
		
		itemTemplate = null;
		itemTemplateName = null;
	}
}
