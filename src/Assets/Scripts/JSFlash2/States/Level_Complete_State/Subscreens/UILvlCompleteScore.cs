/*
 * Animates one stat line of the level-complete screen. InitArrayItem stacks the line's anchors by
 * index and loads its sounds, and MoveIn slides the score anchor into place. RollUp flashes random
 * numbers with the same digit count as the final stat, then OnEndRollup writes the real value. A
 * static counter shared by all lines keeps the looping roll-up sound going until the last roll-up
 * ends. The last line also plays the particle puff and moves in the medal.
 */
using UnityEngine;

public class UILvlCompleteScore : UIAccessors
{
	// UIArray provides index value on runtime
	public int            index = 0;
	public string      rollUpSFX = "Rollup";
	public string         puffSFX = "Puff";
	public string   slideInSFX = "TransitionSwish";
    private float    rollUpDuration = 1;
	public float   moveInDuration   = 0.5f;

	private  int RollUpDigits;
	private int minScore;
	private int maxScore;
	private static int RollUpCount = 0;

    public UITextGO Key
    {
        get { return GetUIGOByName<UITextGO>("Key"); }
    }

    public UITextGO Value
    {
        get { return GetUIGOByName<UITextGO>("Value"); }
    }

	public UnityEngine.ParticleSystem ValueEffect1
	{
		get { return GetUIGOByName<UnityEngine.ParticleSystem>("Value_effect1"); }
	}

	public UnityEngine.ParticleSystem ValueEffect2
	{
		get { return GetUIGOByName<UnityEngine.ParticleSystem>("Value_effect2"); }
	}

    public UIAnchor ScoreAnchor
    {
        get { return GetUIGOByName<UIAnchor>("Score"); }
    }

    public UIAnchor AlternateAnchor
    {
        get { return GetUIGOByName<UIAnchor>("Score_out"); }
    }

    public void InitArrayItem(UIArray.UIItem item)
    {
        float spacing = 1.0f / item.count;
        ScoreAnchor.AnchorOffset.y      += item.index * spacing;
        // Both anchors shift by the same per-index step; with 3 items, index 2 gets an extra
        // 0.667. The alternate anchor also moves 2.0 along x.
        AlternateAnchor.AnchorOffset.y  += item.index * spacing;
        AlternateAnchor.AnchorOffset.x  += 2.0f;

        index = item.index;

        AudioManager.LoadSFX(rollUpSFX,gameObject);
        AudioManager.LoadSFX(puffSFX,gameObject);

		// Particles scale with screen width relative to 1024, so a 2048-wide screen doubles them.
		float scale_particle = UI.instance.Screen_width/1024.0f;
		ValueEffect1.transform.localScale = new Vector3(scale_particle,scale_particle);
		ValueEffect2.transform.localScale = new Vector3(scale_particle,scale_particle);
    }
	public void RollUp(UIAnchor anchor)
	{
		if(!AudioManager.GetSFX(rollUpSFX).isPlaying() && GameStateManager.Instance.isStateOnTop(LvlCompleteState.Instance))
            AudioManager.PlaySFX(rollUpSFX, true);

		++RollUpCount;

		// The digit count bounds the random counter. A stat of 345 gives 3 digits, minScore 100
		// and maxScore 999, and because the int Range excludes its maximum, the flashes run from
		// 100 to 998.
		RollUpDigits = LvlCompleteState.statVals[index].ToString().Length;

		minScore = (int)Mathf.Pow(10,RollUpDigits-1);
		maxScore = ((int)Mathf.Pow(10,RollUpDigits))-1;

		Utility.AnimateGeneric(rollUpDuration,Easing.Exponential.easeOut,delegate(float t) {
            RollUp(t);}, delegate { OnEndRollup(); }, this);
	}
	
	private void OnEndRollup()
	{
		float final_value = LvlCompleteState.statVals[index];
		Value.text = final_value.ToString();
		// Left-pads the value with zeros up to the rolled digit count.
		while(Value.text.Length < RollUpDigits)
			Value.text = "0" + Value.text;
		Value.resetText();
		--RollUpCount;
		// Stops the looped sound only when no other line is still rolling.
		if(RollUpCount <= 0)
		{
			AudioManager.StopSFX(rollUpSFX);
		}
		
		if(index == LvlCompleteState.statKeys.Length-1)
		{
			if(final_value > 0 && 
               GameStateManager.Instance.isStateOnTop(LvlCompleteState.Instance))
            {
				ValueEffect1.transform.localPosition = Vector3.zero;
				ValueEffect2.transform.localPosition = Vector3.zero;
				// halfWidth is negative. For a value 200 wide it is -100, which places one effect
				// at x -150 and the other at -50 from the value's origin.
				float halfWidth = -Value.GetComponent<UIElementGO>().Width / 2;
				ValueEffect1.transform.Translate(new Vector3(halfWidth+halfWidth/2,0));
				ValueEffect2.transform.Translate(new Vector3(halfWidth-halfWidth/2,0));
					
				AudioManager.PlaySFX(puffSFX);
				ValueEffect1.Play();
				ValueEffect2.Play();
            }
            LvlCompleteState.UIScreen.MoveIn_Medal();
		}
	}
	
	public void RollUp(float t)
	{	
		// Display new counter list
		Value.text = UnityEngine.Random.Range(minScore,maxScore).ToString();
		Value.resetText();
	}
	
	public void ResetValue()
	{
		Value.text = "0";
		Value.resetText();
	}
	
	public void MoveIn()
	{
		ScoreAnchor.animatePosition(moveInDuration,Easing.Exponential.easeOut);
        if (GameStateManager.Instance.isStateOnTop(LvlCompleteState.Instance))
            AudioManager.PlaySFX(slideInSFX);
	}

    protected override void OnDestroy()
    {
        AudioManager.StopSFX(rollUpSFX);
        this.rollUpSFX = null;
        this.puffSFX = null;
        this.slideInSFX = null;
        base.OnDestroy();
    }
}
