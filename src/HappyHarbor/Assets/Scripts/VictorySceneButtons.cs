using UnityEngine;

public class VictorySceneButtons : MonoBehaviour
{
    // Called by "Play Again" button
    public void Restart()
    {
        GameManager.Instance.nextGS = GameManager.GameState.gamescene;
    }

    // Called by "Exit to Menu" button
    public void BackToMenu()
    {
        GameManager.Instance.nextGS = GameManager.GameState.mainmenu;
    }
  
}
