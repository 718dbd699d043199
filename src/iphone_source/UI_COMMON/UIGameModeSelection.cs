/*
 * One game-mode tab. It caches its anchor, its first child text and its parent's radio panel,
 * adding a panel when the parent lacks one, and sets the title text.
 */
using UnityEngine;

public class UIGameModeSelection : MonoBehaviour {
	void Start () {
	}

	void Update () {
	}

	#region Anchor
	UIAnchor _Anchor;
	protected UIAnchor Anchor
	{
		get 
		{ 
			if (_Anchor == null) {
				_Anchor = gameObject.GetComponent<UIAnchor>();
			}
			return _Anchor; 
		}
	}
	#endregion

	#region Title
	UITextGO _Title;
	protected UITextGO Title
	{
		get 
		{ 
			if (_Title == null) {
				_Title = gameObject.GetComponentInChildren<UITextGO>();
			}
			return _Title; 
		}
	}
	#endregion

	#region RadioPanel
	UIRadioPanel _RadioPanel;
	public UIRadioPanel RadioPanel
	{
		get 
		{ 
			if (_RadioPanel == null) {
				_RadioPanel = transform.parent.gameObject.GetComponent<UIRadioPanel>();
				if(_RadioPanel == null)
				{
					_RadioPanel = transform.parent.gameObject.AddComponent<UIRadioPanel>();
				}
			}
			return _RadioPanel; 
		}
	}
	#endregion

	public float anchorOffsetSpacing;
	void InitArrayItem(UIArray.UIItem item) 
	{
		UIPrecision precision = Anchor.AnchorPrecision;
		switch (precision)
		{
		case UIPrecision.Pixels:
			break;
		case UIPrecision.RateOfParent:
			
			// With RateOfParent anchoring the tabs spread evenly: with 2 items, the one at index 1
			// moves right by 0.5 of the parent. Pixel anchors are left as they are.
			anchorOffsetSpacing = 1f / (float)item.count;
			
			Anchor.AnchorOffset += Vector3.right * item.index * anchorOffsetSpacing;
			break;
		}
		
	}
	
	public void SetTitle(string title)
	{
		Title.text = title;
		Title.resetText();
	}
	
	protected void OnDestroy()
	{
		_Anchor = null;
		_Title = null;
		_RadioPanel = null;
	}
}
