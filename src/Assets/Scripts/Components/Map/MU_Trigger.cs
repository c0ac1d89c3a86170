/*
 * FireTargets enables the activate link and disables the deactivate link, or the reverse for
 * false, then gives every other MapUtil on this object and its children, inactive ones included,
 * the same enabled state.
 */
using UnityEngine;

public class MU_Trigger : MapUtil 
{
	[SerializeField]
	MapUtil _triggerActivateLink;
	[SerializeField]
	MapUtil _triggerDeactivateLink;
	
	public virtual void FireTargets(Collider other, bool status)
	{
		if (_triggerActivateLink)
		{
			_triggerActivateLink.enabled = status;
		}
		if (_triggerDeactivateLink)
		{
			_triggerDeactivateLink.enabled = !status;
		}
		MapUtil[] mapUtils = GetComponentsInChildren<MapUtil>(true);
		foreach (Component c in mapUtils)
		{
			if (c != this)
			{
				MapUtil m = (MapUtil)c;
				if (m && m.enabled != status)
				{
					m.enabled = status;
				}
			}
		}
	}
}
