/*
 * Plays the ballbounce clip on this object after making its renderer visible; Start adds an
 * Animation component when none is attached.
 */
using UnityEngine;

public class UIBallScript : MonoBehaviour 
{
	Animation anim;
	
	void Start()
	{
		anim = gameObject.GetComponent<Animation>();
		if (anim == null)
		{
			anim = gameObject.AddComponent<Animation>();
		}
	}
	
	void Update()
	{
	}
	
	public void PlayIntroAnim() 
	{
		renderer.enabled = true;
		anim.Play("ballbounce");
	}

    public void AttachSubscreens()
    {
    }

    protected void OnDestroy()
    {
        anim = null;
    }
}
