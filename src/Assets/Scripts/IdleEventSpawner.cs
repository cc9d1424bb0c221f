/*
 * Counts the seconds spent in the game scene while pausing is allowed and the game is not paused.
 * Once idleTime is reached (30 by default) and an idleEvent is set, it restarts the count and has
 * RandomEventManager run its warning coroutine for that event. ResetTimer lets other code restart
 * the count.
 */
using UnityEngine;

public class IdleEventSpawner : MonoBehaviour
{
    public static IdleEventSpawner Instance = null;

    public float idleTime = 30f;
    public RandomEvent idleEvent;

    private float timer;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Update()
    {
        if (GameManager.Instance.currentGS != GameManager.GameState.gamescene || !GameManager.Instance.isAbleToPause || GameManager.Instance.gameIsPaused)
        {
            return;
        }

        timer += Time.deltaTime;
        if (timer >= idleTime && idleEvent != null)
        {
            ResetTimer();
            RandomEventManager.instance.StartCoroutine("StartWarningAnimation", idleEvent);
        }
    }

    public void ResetTimer()
    {
        timer = 0;
    }
}
