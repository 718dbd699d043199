/*
 * In-game subscreen whose Init adds nothing to the base setup.
 */
using UnityEngine;

public class UITemplateScreen : UIIngameSubscreen 
{
	public override void Init ()
	{
		base.Init();
	}
}
