/*
 * A menu entry whose name, minus its last six characters, is the difficulty it applies when
 * hovered or highlighted. While it is highlighted, any player's PickUp press switches to the game
 * scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChooseDifficulty : Selectable, IPointerEnterHandler
{
    private BaseEventData m_BaseEvent;

    private string difficulty;
    private Difficulties difficultyScript;

    void Start()
    {
        // A twelve-character name keeps its first six; a name under six characters throws here.
        difficulty = this.name.Remove(this.name.Length - 6, 6);
        difficultyScript = FindObjectOfType<Canvas>().GetComponent<Difficulties>();
    }

    private void Update()
    {
        if (this.IsHighlighted(m_BaseEvent))
        {
            // Runs every frame while highlighted, not only on entry.
            difficultyScript.ChangeDifficulty(difficulty);

            for(int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
            {
                if(Input.GetButtonDown("PickUp_" + (i + 1))) GameManager.Instance.nextGS = GameManager.GameState.gamescene;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
        => difficultyScript.ChangeDifficulty(difficulty);
}
