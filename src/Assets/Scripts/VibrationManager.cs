/*
 * Runs XInput gamepad rumble for players one to four. StartVibration, when vibrationsActive is
 * set, starts a coroutine that runs both motors at one power, waits the given seconds, then stops
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public class VibrationManager : MonoBehaviour
{

    public static VibrationManager Instance = null;
    public bool vibrationsActive = false;

    /// <summary>
    /// The first instance to wake becomes Instance, and later ones leave it unchanged.
    /// </summary>
    private void Awake()
    {
        //Singleton Instance:
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public IEnumerator Vibration(int playerIndex, float vibrationPower, float time)
    {
        // Player numbers outside 1 to 4, such as 0 or 5, fall back to player one.
        PlayerIndex index = PlayerIndex.One;

        if (playerIndex == 1)
        {
            index = PlayerIndex.One;
        }
        else if (playerIndex == 2)
        {
            index = PlayerIndex.Two;
        }
        else if (playerIndex == 3)
        {
            index = PlayerIndex.Three;

        }
        else if (playerIndex == 4)
        {
            index = PlayerIndex.Four;
        }

        // Both motors get the same power.
        GamePad.SetVibration(index, vibrationPower, vibrationPower);
        yield return new WaitForSeconds(time);
        GamePad.SetVibration(index, 0f, 0f);
    }

    public void StartVibration(int playerIndex, float vibrationPower, float time)
    {
        if (vibrationsActive)
        {
            // When vibrationsActive is false, the request is dropped, not queued.
            StartCoroutine(Vibration(playerIndex, vibrationPower, time));
        }
    }
}
