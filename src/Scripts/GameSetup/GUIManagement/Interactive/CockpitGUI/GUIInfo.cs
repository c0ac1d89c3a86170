/*
 * Holds four directional GUITexture references set in the inspector.
 */
using UnityEngine;

public class GUIInfo : MonoBehaviour
{

	public GUITexture northGUI;
	public GUITexture eastGUI;
	public GUITexture southGUI;
	public GUITexture westGUI;

}
