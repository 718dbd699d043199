/*
 * Creates a UIProgressBar from filename at Start and pushes the inspector fields into it every
 * frame once creation succeeds. The bar's value moves toward fillValue, and onProgressBarChanged
 * is raised on each frame the value moves. Side, orientation, stretching and the origin of an
 * attached UIAnchor are also copied onto the bar.
 */
using UnityEngine;

public class UIProgressBarGO : MonoBehaviour, IUI
{
	private bool _IsCreated;
	public float fillValue = 0.0f;
	public float fillSpeed = 0.0f; // 0 speed is instantaneous
	public string filename;
	public bool streched = false;
	public bool switchSide = false;
	public UIProgressBar.eORIENTATION orientation;
	public UIProgressBar progressBar;
	public int pixelsExtruded = 0;

	public delegate void UIProgressBarChanged(UIProgressBarGO sender, float fillValue);
	
	public event UIProgressBarChanged onProgressBarChanged;

    public bool IsCreated
    {
        get
        {
            return _IsCreated;
        }
    }
	
	void Start()
	{
		Create();
        transform.transformZeroing( );
	}
	
	void Update()
	{
        if (false == IsCreated) return;
        UpdateParameters();
	}

    protected void UpdateParameters()
    {
		if(progressBar.value != fillValue)
		{
			if(fillSpeed == 0)
			{
				progressBar.value = fillValue;
			}
			else
			{	
				// The step is per frame, not scaled by time. For example, value 0.2, fillValue 0.5
				// and fillSpeed 0.1 give delta -0.3, so 0.1 is added, reaching 0.3 and then 0.4.
				// The delta is then -0.1, which is within fillSpeed, so the value snaps to 0.5.
				float deltaValue = progressBar.value - fillValue;
				if(Mathf.Abs(deltaValue) <= fillSpeed)
				{
					progressBar.value = fillValue;
				}
				else
				{
					progressBar.value += Mathf.Sign(deltaValue) < 0 ? fillSpeed : -fillSpeed;
				}
			}
			
			// Raised with the new value on every frame the value moves, including the final snap.
			if(onProgressBarChanged != null) onProgressBarChanged(this, progressBar.value);
		}
		
		if(progressBar.switchSide != switchSide) progressBar.switchSide = switchSide;

		// When orientation changes, the UV frame and size are rebuilt for the new direction.
		if(progressBar.orientation != orientation)
		{
			progressBar.orientation = orientation;
			progressBar.resetUVframe();
			progressBar.resetSize();
		}

		// resizeTextureOnChange is kept as the opposite of streched.
		if(progressBar.resizeTextureOnChange == streched)
		{
			progressBar.resizeTextureOnChange = !streched;
		}
		
		UIAnchor anchor = GetComponent<UIAnchor>();
		if(anchor != null) progressBar.setOrigin(anchor.OriginUIxAnchor, anchor.OriginUIyAnchor);
    }



    public void Create()
	{
		if(null == UI.instance) return;
		
		UIToolkit uiToolkit = UI.instance.getToolkit( filename, gameObject.layer);

		UIResizer resizer = GetComponent<UIResizer>( );
        if ( resizer != null )
        {
            progressBar = UIProgressBar.create(uiToolkit, filename, 0, 0, resizer.width, resizer.height, false, 0, pixelsExtruded );
		
            resizer.TestStretching(uiToolkit.textureInfoForFilename(filename), progressBar);
        }
        else
        {
            progressBar = UIProgressBar.create(uiToolkit, filename, 0, 0, false, 0);
        }

		progressBar.hidden = true;
		
		// Runs once before creation is flagged, so the bar starts out with the inspector values.
		UpdateParameters();

		progressBar.ChangeClient(UIElementGO.GO2UIElementGO(gameObject));

        // Set last, so Update skips the bar until it exists. Create is not retried, so if
        // UI.instance was missing at Start the bar is never updated.
        _IsCreated = true;
	}

	protected void OnDestroy()
	{
		filename = null;
		progressBar = null;
		onProgressBarChanged = null;
	}
}
