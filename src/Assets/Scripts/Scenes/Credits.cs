/*
 * Scrolls a credits transform up from bottomSpot toward topSpot at a fixed speed. It resets to
 * bottomSpot on Start and on every enable, and players' vertical input nudges it up or down.
 */
using UnityEngine;

public class CreditsScript : MonoBehaviour
{
    [SerializeField] private Transform toMove;
    [SerializeField] private Transform topSpot;
    [SerializeField] private Transform bottomSpot;
    [SerializeField] private float scrollSpeed;
    [SerializeField] private float scrollSpeedPlayer;
    // Use this for initialization
    void Start()
    {
        toMove.position = bottomSpot.position;
    }

    void OnEnable()
    {
        toMove.position = bottomSpot.position;
    }

    void Update()
    {
        // Inputs from players 1 to 4 are added, so two players pushing the same way scroll twice
        // as fast.
        float vertical = InputManager.VerticalMovement(1) + InputManager.VerticalMovement(2) + InputManager.VerticalMovement(3) + InputManager.VerticalMovement(4);

        // Auto-scroll stops once the transform is above topSpot.
        if (toMove.position.y <= topSpot.position.y)
            toMove.position = new Vector3(toMove.position.x, toMove.position.y + (scrollSpeed * Time.deltaTime), toMove.position.z);

        // Down input acts only at or above bottomSpot and up input only at or below topSpot; the
        // check comes before the move, so one frame can overshoot either bound.
        if (toMove.position.y >= bottomSpot.position.y && vertical < 0)
            toMove.position = new Vector3(toMove.position.x, toMove.position.y + (vertical * (scrollSpeedPlayer * Time.deltaTime)), toMove.position.z);
        else if (toMove.position.y <= topSpot.position.y && vertical > 0)
            toMove.position = new Vector3(toMove.position.x, toMove.position.y + (vertical * (scrollSpeedPlayer * Time.deltaTime)), toMove.position.z);
    }
}
