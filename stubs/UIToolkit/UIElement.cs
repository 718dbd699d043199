// Stand-in for UIToolkit's UIElement: the component that carries a UIObject on a scene GameObject, with its hidden and disabled state and their backups.
using UnityEngine;

// A disabled element (enabled == false) takes no touches; a hidden one neither.
public class UIElement : MonoBehaviour
{
	public UIObject uiObject;
	public bool wasHidden;
	public bool wasDisabled;
	bool hiddenFlag;

	public bool isHidden() { return hidden; }

	public bool hidden
	{
		get { return uiObject != null ? uiObject.hidden : hiddenFlag; }
		set
		{
			hiddenFlag = value;
			if (uiObject != null)
				uiObject.hidden = value;
		}
	}

	public void Hide(bool hide)
	{
		hidden = hide;
	}

	public void Hide(bool hide, bool backup)
	{
		if (backup)
			wasHidden = hidden;
		hidden = hide;
	}

	public void RestoreHidden()
	{
		hidden = wasHidden;
	}

	public void Disable(bool disable)
	{
		enabled = !disable;
	}

	public void Disable(bool disable, bool backup)
	{
		if (backup)
			wasDisabled = !enabled;
		enabled = !disable;
	}

	public void RestoreDisabled()
	{
		enabled = !wasDisabled;
	}

	public void updateTransform()
	{
		if (uiObject != null)
			uiObject.updateTransform();
	}

	protected virtual void OnDestroy()
	{
		if (uiObject != null)
			uiObject.destroy();
	}
}
