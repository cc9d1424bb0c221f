/*
 * Minimal event that only logs its name when started and stopped.
 */
using UnityEngine;

public class TestEvent : RandomEvent
{
    public string name = "Test event";
    
    public override void StartEvent()
    {
        Debug.Log(name + " started!");
    }

    public override void StopEvent()
    {
        Debug.Log(name + " stopped!");
    }
}
