/*
 * Swaps this object's GUITexture among the frames array. An index of −1 clears the texture, and
 * other indices wrap into range.
 */
using UnityEngine;

public class MultiTexture : MonoBehaviour {
	public Texture[] frames;        //<---- set the texture you want to use in the inspector.
	private int index;
	
	void Awake() {
		if(frames.Length < 1) {
			Debug.LogError("Please add at least one image frame.");
		}
		else {
			index = 0;
			guiTexture.texture = frames[index];
			}
	}
	 
	
	public void UpdateFrames(int frameIndex) {
		if (frameIndex == -1)
		{
			index = -1;
			guiTexture.texture = null;
			return;
		}
	
		// In C#, % keeps the sign of the left side, so −2 % 4 is −2 and the next step turns it
		// into 2.
		int newFrame = (frameIndex % frames.Length);
		if (newFrame < 0)
		{
			newFrame += frames.Length;
		}
		if (index != newFrame) {
			index = newFrame;
			guiTexture.texture = frames[index];
			}
	}
}
