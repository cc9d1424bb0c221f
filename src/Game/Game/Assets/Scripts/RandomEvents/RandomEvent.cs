/*
 * Provides the shared base for random events. It holds editor-tuned spawn timing, warning and
 * tooltip data, listener lists for warning, start and stop, a controller-vibration loop for the
 * warning phase, and coroutines that tint the water material and restore it. Subclasses supply
 * StartEvent and StopEvent. SetWaterColor must run before UnsetWaterColor, because it saves the
 * colour that the second one returns to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Parameterless event type used for the three listener lists below.
/// </summary>
[System.Serializable]
public class RandomEventEvent : UnityEvent
{

}

public abstract class RandomEvent : MonoBehaviour
{
    #region Editor variables
    [SerializeField] private RandomEventEvent onWarningEvent = new RandomEventEvent();
    [SerializeField] private RandomEventEvent onStartEvent = new RandomEventEvent();
    [SerializeField] private RandomEventEvent onStopEvent = new RandomEventEvent();

    [SerializeField] private float spawnTime = 30.0f;
    /// <summary>
    /// Probability between 0 and 1, limited to that range in the inspector.
    /// </summary>
    [SerializeField] [Range(0.0f, 1.0f)] private float spawnChance = 0.1f;
    [SerializeField] private float warningTime = 10.0f;
    [SerializeField] private Sprite warningIndicator;
    [SerializeField] [TextArea(0, 7)] private string tooltip = "Tooltip here.";

    /// <summary>
    /// Magenta means no tint: both water coroutines skip the fade when waterColor equals it.
    /// </summary>
    public Color waterColor = Color.magenta;
    /// <summary>
    /// Number of colour steps. Each step waits 0.01 seconds, so a full fade takes at least 1
    /// second.
    /// </summary>
    private int waterChangeTime = 100;
    private Color originalWaterColor;

    public bool wantVibration = true;
    public float timeBetweenVibrations = 2.0f;
    public float vibrationDuration = 1.0f;
    public float vibrationPower = 0.5f;

    #endregion

    #region Public variables
    public float SpawnTime
    {
        get { return spawnTime; }
        set { spawnTime = value; }
    }

    public float SpawnChance
    {
        get { return spawnChance; }
        set { spawnChance = value; }
    }

    public float WarningTime
    {
        get { return warningTime; }
        set { warningTime = value; }
    }

    public Sprite WarningIndicator
    {
        get { return warningIndicator; }
        set { warningIndicator = value; }
    }

    public string Tooltip
    {
        get { return tooltip; }
        set { tooltip = value; }
    }

    [HideInInspector]
    public bool eventActive = false;

    /// <summary>
    /// The vibration loop keeps running while this is true. Setting it false ends the loop after
    /// the current wait.
    /// </summary>
    public bool isVibrating = false;

    #endregion

    #region Public methods
    public abstract void StartEvent();
    public abstract void StopEvent();

    public virtual void DoStuffInWarning()
    {
        if (wantVibration)
        {
            isVibrating = true;
            StartCoroutine(Vibrations());
        }
    }

    /// <summary>
    /// Each cycle buzzes controllers 1 through 4 with the same power and duration, then pauses for
    /// timeBetweenVibrations.
    /// </summary>
    IEnumerator Vibrations ()
    {
        while (isVibrating)
        {
            VibrationManager.Instance.StartVibration(1, vibrationPower, vibrationDuration);
            VibrationManager.Instance.StartVibration(2, vibrationPower, vibrationDuration);
            VibrationManager.Instance.StartVibration(3, vibrationPower, vibrationDuration);
            VibrationManager.Instance.StartVibration(4, vibrationPower, vibrationDuration);
            yield return new WaitForSeconds(timeBetweenVibrations);
        }
    }

    /// <summary>
    /// Listeners added here run when the matching private invoker fires its event.
    /// </summary>
    public void AddWarningEventListener(UnityAction action)
    {
        onWarningEvent.AddListener(action);
    }

    public void AddStartEventListener(UnityAction action)
    {
        onStartEvent.AddListener(action);
    }

    public void AddStopEventListener(UnityAction action)
    {
        onStopEvent.AddListener(action);
    }

    private void OnWarningEvent()
    {
        onWarningEvent.Invoke();
    }

    private void OnStartEvent()
    {
        onStartEvent.Invoke();
    }

    private void OnStopEvent()
    {
        onStopEvent.Invoke();
    }
    #endregion


    public IEnumerator SetWaterColor()
    {
        // The colour saved here is what UnsetWaterColor later returns to.
        originalWaterColor = InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color;

        // Per-step change for each channel is (target − current) / waterChangeTime, with alpha 0
        // so alpha is left as it is. For example, red going from 0.2 to 0.7 moves 0.005 per step.
        Color gradient = new Color((waterColor - InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color).r / waterChangeTime,
                                   (waterColor - InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color).g / waterChangeTime,
                                   (waterColor - InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color).b / waterChangeTime, 0);

        if (waterColor != Color.magenta)
        {
            for (float i = 0; i < waterChangeTime; i++)
            {
                InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color += gradient;
                yield return new WaitForSeconds(0.01f);
            }
            // Setting the exact target removes the float drift built up by the repeated additions.
            InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color = waterColor;
        }

        StopCoroutine(SetWaterColor());
    }


    public IEnumerator UnsetWaterColor()
    {
        // The step runs from the current colour back toward the saved original, again split into
        // waterChangeTime parts.
        Color gradient = new Color((InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color - originalWaterColor).r / waterChangeTime,
                                   (InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color - originalWaterColor).g / waterChangeTime,
                                   (InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color - originalWaterColor).b / waterChangeTime, 0);

        if (waterColor != Color.magenta)
        {
            for (float i = 0; i < waterChangeTime; i++)
            {
                InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color -= gradient;
                yield return new WaitForSeconds(0.01f);
            }
            // Restores the exact saved colour after the stepwise fade.
            InGameManager.Instance.water.GetComponent<MeshRenderer>().material.color = originalWaterColor;
        }

        StopCoroutine(UnsetWaterColor());
    }
}
