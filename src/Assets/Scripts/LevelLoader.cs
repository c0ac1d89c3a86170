/*
 * Leaves for the menu by setting the transition stage, forcing the pause handler to quit and
 * choosing the exit-to-menu transition.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour {

    [SerializeField]
    string _levelName;


	// -----------------------------------
	public void LoadLevel()
    {
        EventManager.eventmanager.SetGameStage(EventManager.GameStage.transition, false);
        GUIPauseHandler.forcequit = true;
        GUIMain.transition = GUIMain.Transition.exitToMenu;
    }

}
