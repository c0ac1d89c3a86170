using UnityEngine;

/// <summary>
/// Base for map utilities. Enabling a component is what triggers it.
/// </summary>
public class MapUtil : MonoBehaviour
{
	public HiddenVars hiddenVars;  // Autoinitialized variables
	[System.Serializable]
	public class Config     // Configurable Variables that will appear in the inspector
	{
		public Transform triggerTarget;
		public bool triggerOnce = false;
		
	}
	[SerializeField]
	public Config config;
	
	
	

	public class HiddenVars		// Used for variables that will be autofilled and should not be accessible in the editor
	{
		public bool alreadyTriggered = false;
		
	}
	
	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.matrix = transform.localToWorldMatrix;
	}
	
	public virtual void OnEnable()
	{
		// Once alreadyTriggered is true it stays true. Subclasses check it before calling this.
		hiddenVars.alreadyTriggered = config.triggerOnce ? true : hiddenVars.alreadyTriggered;
	}
	
	public virtual void OnDisable()
	{
		
	}
	
	public virtual void Awake()
	{
		// HiddenVars isn't serializable, so it only exists from Awake on.
		hiddenVars = new HiddenVars();
		// A missing target defaults to the player, so subclasses see a target whenever
		// Player.player exists.
		if (!config.triggerTarget)
		{
			config.triggerTarget = Player.player.transform;
		}
	}
	
	public virtual void Start()
	{
		
	}
	
	public virtual void Update()
	{
		
	}
}
