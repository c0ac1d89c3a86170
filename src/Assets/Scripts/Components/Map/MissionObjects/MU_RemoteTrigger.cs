/*
 * Fires or resets the inherited targets from code, passing no collider.
 */
using UnityEngine;

public class MU_RemoteTrigger : MU_Trigger
{
	public void ActivateTargets()
	{
		FireTargets(null, true);
	}
	
	public void DeactivateTargets()
	{
		FireTargets(null, false);
	}
}
