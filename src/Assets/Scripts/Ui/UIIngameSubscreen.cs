using UnityEngine;
using System.Collections;

/// <summary>
/// Specifically for the ingame subscreen menu (In general, I feel like the base menus are NOT made specifically for it)
/// </summary>
public class UIIngameSubscreen: UISubscreen {
 
    float fadeOutSec = 0.2f;
	float fadeInSec = 0.2f;
	/// <summary>
	/// Caps the alpha step per frame at about a third, so a long frame still shows at least three
	/// fade steps instead of jumping.
	/// </summary>
	float minFade = 0.333333333f;

	protected override YieldInstruction DoAnimateIn() {
		return StartCoroutine(FadeInCustom());;
	}

	/// <summary>
	/// Returns once the fades are started; it does not wait for them to finish.
	/// </summary>
	protected IEnumerator FadeInCustom() {
		// Lets wait for our menu to finish
		while(this.initInProgress)
			yield return null;
		
        // Bring all the disabled elements back into the mix
       	Utility.RestoreDisabledUIElementInChildren(this.gameObject);
		Utility.RestoreHiddenUIElementInChildren(this.gameObject);

		// and fade in all of them :)
		var elems = this.gameObject.GetComponentsInChildren<UIElementGO>();
		foreach(var elem in elems) { 
			StartCoroutine(fadeInBySec(elem, fadeInSec));
        }
	}

	protected override YieldInstruction DoAnimateOut() {
		return StartCoroutine(FadeOutCustom());
	}

	protected IEnumerator FadeOutCustom() {
		var elems = this.gameObject.GetComponentsInChildren<UIElementGO>();
		foreach(var elem in elems) { 
			// fadeOutBySec checks enabled before its first yield, so it runs before the disable
			// below. This coroutine ends this frame while the fades run on their own.
			StartCoroutine(fadeOutBySec(elem, fadeOutSec));
		}

		// Disable all the elements, so nobody gets clicked on
		Utility.DisableUIElementInChildren(this.gameObject, true, true);

		// Hide them, so the colors stay.
		Utility.HideUIElementInChildren(this.gameObject, true, true);

		yield break;
	}

	/// <summary>
	/// FadeIn a given UI element over a time
	/// </summary>
	/// <param name="obj">UI Object</param>
	/// <param name="sec">Seconds to fade in, in real time (Not affected by time.timescale) </param>
	private IEnumerator fadeInBySec(UIElementGO obj, float sec) {
		// Disabled elements keep their current alpha.
		if(!obj.enabled) {
			yield break;
		}

		// Fade it in
        float inc = 0;
        float lasttime = Time.realtimeSinceStartup;
		Color c = obj.uiObject.color;
		// On the Performance setting the loop is skipped and the final alpha is set at once.
		if(GameManager.GetGameQualitySetting() != GameManager.GameQualitySetting.Performance )
		{
	    	for(float i=0; i < 1.0f; i = inc)
	        {
	            // With sec 0.2, a 0.05 s frame adds 0.25; a 0.5 s frame would add 2.5, capped to
	            // 0.333.
	            inc += Mathf.Min(minFade, (Time.realtimeSinceStartup - lasttime) / sec);
	            lasttime = Time.realtimeSinceStartup;

				c.a = i;
				obj.uiObject.color = c;
			   	yield return null;
	       	}
	    }
		// The loop writes the previous step's alpha and may overshoot 1, so the final value is set
		// here.
		c.a = 1.0f;
		obj.uiObject.color = c;


	}

	/// <summary>
	/// FadeOut a given UI element over a time
	/// </summary>
	/// <param name="obj">UI Object</param>
	/// <param name="sec">Seconds to fade out, in real time (Not affected by time.timescale) </param>
	private IEnumerator fadeOutBySec(UIElementGO obj, float sec) {
		if(!obj.enabled) {
			yield break;
		}

		// Fade it out
        float dec = 1.0f;
        float lasttime = Time.realtimeSinceStartup;

		Color c = obj.uiObject.color;
		if(GameManager.GetGameQualitySetting() != GameManager.GameQualitySetting.Performance )
		{
    		for(float i=1; i > 0.0f; i = dec) {
            	dec -= Mathf.Min(minFade, (Time.realtimeSinceStartup - lasttime) / sec);
            	lasttime = Time.realtimeSinceStartup;

				c.a = i;
				obj.uiObject.color = c;
		   		yield return null;
			}
		}

		c.a = 0.0f;
		obj.uiObject.color = c;

    }
}
