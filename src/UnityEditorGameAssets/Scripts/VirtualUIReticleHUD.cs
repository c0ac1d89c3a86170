/*
 * Draws a selection reticle over menu GUITextures and moves it between them with directional
 * input. The static reticle field points at the last instance to run Awake. The ReticleUpdate
 * coroutine starts on enable in the "Menu" level or on each onPause event, and onUnPause stops it.
 * Each frame it hides the reticle when the mouse moves, shows it on a freshly pressed direction,
 * then follows the highlighted GUI's GUIInfo neighbour links. The north_/east_/south_/west_ fields
 * keep the previous frame's directions, so holding a direction moves the reticle only once.
 */
using UnityEngine;
using System.Collections;

public class VirtualUIReticleHUD : MonoBehaviour {
	public static VirtualUIReticleHUD reticle;
	public GUITexture highlightedGUI, highlightedGUI_, firstHighlightedGUI,hoveredGUI;
	public bool reticleActive, reticleEnabled;
	Vector3 mousePosition_;
	bool north_,east_,south_,west_;
	IEnumerator reticleRoutine;
	void Awake (){
		reticle=this;
		guiTexture.enabled=reticleActive;
		// Keeps the inspector-assigned highlight as the default starting target, then clears
		// highlightedGUI so the reticle starts hidden.
		firstHighlightedGUI=highlightedGUI;
		highlightedGUI=null;
	}
	void OnEnable(){
		EventManager.onPause+=OnPause;
		EventManager.onUnPause+=OnUnPause;
		
		// In the menu scene the reticle runs at once; elsewhere it waits for a pause.
		if (Application.loadedLevelName=="Menu")
			StartReticleUpdate();
	}
	
	void OnPause(){
		StartReticleUpdate();
	}
	void OnUnPause(){
		guiTexture.enabled=reticleActive=false;
		mousePosition_=Input.mousePosition;
		highlightedGUI=null;
		if (reticleRoutine!=null){
			StopCoroutine(reticleRoutine);
			reticleRoutine=null;
		}
	}
	void StartReticleUpdate(){
		// Stopping any running routine first keeps only one ReticleUpdate alive when pause fires
		// repeatedly.
		if (reticleRoutine!=null)
			StopCoroutine(reticleRoutine);
		reticleRoutine=ReticleUpdate();
		StartCoroutine(reticleRoutine);
	}
	void OnDisable(){
		EventManager.onPause-=OnPause;
		EventManager.onUnPause-=OnUnPause;
	}
	
	IEnumerator ReticleUpdate(){
		while(true){
			yield return null;
			if (reticleEnabled){
				// Any mouse movement hides the reticle and drops the highlight, handing control
				// back to the pointer.
				if (Input.mousePosition!=mousePosition_){
					guiTexture.enabled=reticleActive=false;
					mousePosition_=Input.mousePosition;
					highlightedGUI=null;
					yield return null;
					continue;
				}
				if (!highlightedGUI){
					guiTexture.enabled=reticleActive=false;
					// Only a direction that was not held last frame can reveal the reticle.
					if (	(InputHandler.inputhandler.playercontrolstate.north&&!north_)||
							(InputHandler.inputhandler.playercontrolstate.east&&!east_)||
							(InputHandler.inputhandler.playercontrolstate.south&&!south_)||
							(InputHandler.inputhandler.playercontrolstate.west&&!west_)){
						if (mousePosition_==Input.mousePosition){
							guiTexture.enabled=reticleActive=true;
							// A hovered GUI takes priority. Otherwise, because one direction must
							// be held to get here, firstHighlightedGUI is chosen.
							highlightedGUI=hoveredGUI? hoveredGUI:
										InputHandler.inputhandler.playercontrolstate.north?firstHighlightedGUI:
										InputHandler.inputhandler.playercontrolstate.east?firstHighlightedGUI:
										InputHandler.inputhandler.playercontrolstate.south?firstHighlightedGUI:
										InputHandler.inputhandler.playercontrolstate.west?firstHighlightedGUI:
										null;
							// With no hovered target, the states are stored and a frame is
							// skipped, so the press that revealed the reticle does not also move
							// it off the first GUI.
							if (!hoveredGUI){
								north_=InputHandler.inputhandler.playercontrolstate.north;
								east_=InputHandler.inputhandler.playercontrolstate.east;
								south_=InputHandler.inputhandler.playercontrolstate.south;
								west_=InputHandler.inputhandler.playercontrolstate.west;
								yield return null;
								continue;
							}
						}
					}
					else{
						north_=InputHandler.inputhandler.playercontrolstate.north;
						east_=InputHandler.inputhandler.playercontrolstate.east;
						south_=InputHandler.inputhandler.playercontrolstate.south;
						west_=InputHandler.inputhandler.playercontrolstate.west;
					}
					mousePosition_=Input.mousePosition;
				}
				if (highlightedGUI){
					
					GUIInfo GUIinfo=highlightedGUI.GetComponent<GUIInfo>();
					if (GUIinfo){
						highlightedGUI_=highlightedGUI;
						// Directions are checked in the order north, east, south, west, and the
						// first newly pressed one with a link wins. A missing link leaves the
						// highlight in place.
						if (GUIinfo.northGUI&&InputHandler.inputhandler.playercontrolstate.north&&!north_)
							highlightedGUI=GUIinfo.northGUI;
						else
						if (GUIinfo.eastGUI&&InputHandler.inputhandler.playercontrolstate.east&&!east_)
							highlightedGUI=GUIinfo.eastGUI;
						else
						if (GUIinfo.southGUI&&InputHandler.inputhandler.playercontrolstate.south&&!south_)
							highlightedGUI=GUIinfo.southGUI;
						else
						if (GUIinfo.westGUI&&InputHandler.inputhandler.playercontrolstate.west&&!west_)
							highlightedGUI=GUIinfo.westGUI;
					}
					north_=InputHandler.inputhandler.playercontrolstate.north;
					east_=InputHandler.inputhandler.playercontrolstate.east;
					south_=InputHandler.inputhandler.playercontrolstate.south;
					west_=InputHandler.inputhandler.playercontrolstate.west;
					// Takes the target's pixel inset and x/y position but keeps its own z. Alpha
					// pulses between 0.25 and 0.5 with EventManager.UIFastPulse.
					guiTexture.pixelInset=highlightedGUI.pixelInset;
					guiTexture.color=new Color(0.5f,0.5f ,0.5f,Mathf.Lerp(0.25f,0.5f,EventManager.UIFastPulse));
					transform.position=new Vector3(highlightedGUI.transform.position.x,highlightedGUI.transform.position.y,transform.position.z);
				}
			}
			else{
				// When the reticle is disabled, it is hidden once and the mouse position is
				// re-sampled, so re-enabling it does not count as a mouse move.
				if (reticleActive){
					guiTexture.enabled=reticleActive=false;
					mousePosition_=Input.mousePosition;
					highlightedGUI=null;
				}
			}
		}
	}
}
