/*
 * Shows labels and icons for the current control bindings, placed on the player. Start caches each
 * element's original text size, sprite scale and alpha, moves it under its pseudoParent and hides
 * it. Show chooses which elements appear for the active controller and control scheme, enlarges
 * and colours the binding OptionControl is editing, fills in key or button names, then starts
 * FollowPlayer. FollowPlayer keeps the display on the player until OptionControl.ChaseLock turns
 * true, then calls Hide.
 */
using UnityEngine;
using System.Collections;

public class ControlLayoutDisplay : MonoBehaviour {
	
	[System.Serializable]
	private struct TextMeshControlDisplay{
		public InputHandler.PlayerControlParameter playerControlParameter;
		
		public Transform pseudoParent;
		
		public TextMesh textmesh;
		public SpriteRenderer spriteRenderer;
		
		public bool isStandardControl;
		public bool isXboxControl;
		public float selectedScaleFactor;//How much larger (or smaller) should this display element scale to, when the selectedKeyCode equals playerControlParameter?
		
		/// <summary>
		/// Filled in by Start from whichever of textmesh and spriteRenderer is present.
		/// </summary>
		[Header("Auto-set Values")]
		public MultiSprite multisprite;
		public float textMeshCharacterSize;
		public float spriteScale;
		public float spriteAlpha;
	}
	[SerializeField]
	private TextMeshControlDisplay[] textmeshcontroldisplays;
	
	[SerializeField]
	private Color
		activeControlColour,
		inactiveControlColour;
	
	public static ControlLayoutDisplay controlLayoutDisplay;
	
	/// <summary>
	/// Guard so only one FollowPlayer runs; further Show calls refresh the labels but start no
	/// second follower.
	/// </summary>
	private bool _followplayer = false;
	
	// Use this for initialization
	void Start ()
	{
		controlLayoutDisplay = this;
		if(Player.player){
			transform.position = Player.player.transform.position;
			transform.rotation = Player.player.transform.rotation;
		}
		
		_followplayer = false;
		
		// Indexed loop instead of foreach, because the cached values must be written back into the
		// array's struct elements.
		for(int tmcd = 0;tmcd<textmeshcontroldisplays.Length;tmcd++){
			if(textmeshcontroldisplays[tmcd].textmesh){
				if(textmeshcontroldisplays[tmcd].pseudoParent){
					textmeshcontroldisplays[tmcd].textmesh.transform.parent = textmeshcontroldisplays[tmcd].pseudoParent;
				}
				
				textmeshcontroldisplays[tmcd].textMeshCharacterSize = textmeshcontroldisplays[tmcd].textmesh.characterSize;
				
				textmeshcontroldisplays[tmcd].textmesh.renderer.enabled = false;					
			}
			if(textmeshcontroldisplays[tmcd].spriteRenderer){
				if(textmeshcontroldisplays[tmcd].pseudoParent){
					textmeshcontroldisplays[tmcd].spriteRenderer.transform.parent = textmeshcontroldisplays[tmcd].pseudoParent;
				}
				
				textmeshcontroldisplays[tmcd].multisprite = textmeshcontroldisplays[tmcd].spriteRenderer.GetComponent<MultiSprite>();
				textmeshcontroldisplays[tmcd].spriteScale = textmeshcontroldisplays[tmcd].spriteRenderer.transform.localScale.x;
				textmeshcontroldisplays[tmcd].spriteAlpha = textmeshcontroldisplays[tmcd].spriteRenderer.color.a;
				
				textmeshcontroldisplays[tmcd].spriteRenderer.renderer.enabled = false;
			}
		}
	}
	
	public void Hide(){
		if(ChaseCamera.chasecamera){
			ChaseCamera.chasecamera.DarkSpotBGDepthOffset = 0.0f;
		}
		foreach(TextMeshControlDisplay tmcd in textmeshcontroldisplays){
			if(tmcd.textmesh){
				tmcd.textmesh.renderer.enabled = false;
			}
			if(tmcd.spriteRenderer){
				tmcd.spriteRenderer.renderer.enabled = false;
			}
		}
	}
	
	public void Show(){
		
		if(ChaseCamera.chasecamera){
			ChaseCamera.chasecamera.DarkSpotBGDepthOffset = InputHandler.inputhandler.useStandardControls ? 0.25f : 0.0f;
		}
		
		// tmcd is a struct copy, so only the referenced components change here; the cached sizes
		// are only read.
		foreach(TextMeshControlDisplay tmcd in textmeshcontroldisplays){
			if(tmcd.textmesh){
				// A label shows only when useStandardControls equals its isStandardControl and the
				// controller is not Xbox.
				tmcd.textmesh.renderer.enabled = InputHandler.inputhandler.useStandardControls == tmcd.isStandardControl && InputHandler.inputhandler.controller != InputHandler.Controller.xbox;
				if(tmcd.textmesh.renderer.enabled){
					// The edited control scales from its cached size: cached 0.1 with factor 1.5
					// gives 0.15, while the others return to 0.1.
					tmcd.textmesh.characterSize = tmcd.textMeshCharacterSize*(OptionControl.optioncontrol.currentBindingParameter == tmcd.playerControlParameter ? tmcd.selectedScaleFactor : 1.0f);
					Color color = OptionControl.optioncontrol.currentBindingParameter == tmcd.playerControlParameter ? activeControlColour : inactiveControlColour;
					tmcd.textmesh.color = color;
					if(tmcd.spriteRenderer) tmcd.spriteRenderer.color = color;
					
					// Keyboard and Xbox show the bound value's name; other controllers show the
					// HID index name, with " +" or " -" from whether maximum exceeds origin when
					// that index as an int is 19 or less.
					tmcd.textmesh.text = InputHandler.inputhandler.controller == InputHandler.Controller.keyboard ? 
						KeyInputHandler.keyinputhandler.BindingMap[tmcd.playerControlParameter].ToString() : 
						InputHandler.inputhandler.controller == InputHandler.Controller.xbox ?
						XboxInputHandler.xboxinputhandler.BindingMap[tmcd.playerControlParameter].ToString() :
						HIDInputHandler.hidinputhandler.BindingMap[tmcd.playerControlParameter].index.ToString() +
						((int)HIDInputHandler.hidinputhandler.BindingMap[tmcd.playerControlParameter].index > 19 ?
						string.Empty :
						" "+(HIDInputHandler.hidinputhandler.BindingMap[tmcd.playerControlParameter].maximum > HIDInputHandler.hidinputhandler.BindingMap[tmcd.playerControlParameter].origin ? "+" : "-"));
				}
			}
			if(tmcd.spriteRenderer){
				// == is left-associative, so this compares (controller is Xbox) with
				// isXboxControl: a sprite paired with a label shows only for the matching
				// controller type, while a lone sprite needs only the scheme to match.
				tmcd.spriteRenderer.renderer.enabled = InputHandler.inputhandler.useStandardControls == tmcd.isStandardControl && (tmcd.textmesh == null || InputHandler.inputhandler.controller == InputHandler.Controller.xbox == tmcd.isXboxControl);
				if(tmcd.spriteRenderer.renderer.enabled){
					if(InputHandler.inputhandler.useStandardControls != tmcd.isStandardControl){
						tmcd.spriteRenderer.transform.localScale = Vector3.one*tmcd.spriteScale*(OptionControl.optioncontrol.currentBindingParameter == tmcd.playerControlParameter ? tmcd.selectedScaleFactor : 1.0f);
					}else{
						tmcd.spriteRenderer.color = OptionControl.optioncontrol.currentBindingParameter == tmcd.playerControlParameter ? activeControlColour : inactiveControlColour;
					}
					if(tmcd.multisprite != null){
						// The frame comes from the Xbox binding for this control, whatever
						// controller is active.
						tmcd.multisprite.SetSprite((int)XboxInputHandler.xboxinputhandler.BindingMap[tmcd.playerControlParameter]);
					}
				}
			}
		}
		
		StartCoroutine (FollowPlayer ());
	}
	
	private IEnumerator FollowPlayer(){
		if (_followplayer) {
			yield break;
		}else{
			_followplayer = true;
			
			yield return new WaitForEndOfFrame( );
			
			// Copies the player's pose once per frame until ChaseLock is true; unlike Start,
			// nothing here checks that Player.player exists.
			while(!OptionControl.optioncontrol.ChaseLock){
				yield return null;
				transform.position = Player.player.transform.position;
				transform.rotation = Player.player.transform.rotation;
			}
			
			Hide();
			
			_followplayer = false;
		}
	}
}
