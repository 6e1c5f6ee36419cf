using UnityEngine;
using UnityEngine.SceneManagement;

namespace SplatterSystem.Platformer
{
/// <summary>
/// Reloads the active scene when the restart key is pressed or when the target drops below
/// minTargetY.
/// </summary>
public class LevelReset : MonoBehaviour
{
    public Transform                    target;                         // the target which will indicate your level progress - can be your primary character or a circular area
    public float                        minTargetY = -10;               // minimum Y position after which the level will begin resetting
    public KeyCode                      restartKey = KeyCode.Escape;    // key to manually restart the level
    
    
    void Update()                                                       // called every frame
    {
        bool                            manualReset = Input.GetKeyDown(restartKey);
        // If no target is set, or it has been destroyed, only the key can trigger a reset.
        bool                            autoReset = target && target.position.y < minTargetY;

        if (manualReset || autoReset)                                   // when it's time to reset the level
        {   // reload the level:    
            // Recreates every object in the scene; only objects kept with DontDestroyOnLoad
            // survive. The ice boxes' shared list is emptied first, so a chain in the reloaded
            // level walks only that level's boxes.
            DestroyIceBox.ClearAutoDestroyIceBox();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}

} // end of namespace
