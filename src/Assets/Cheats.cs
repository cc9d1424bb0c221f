/*
 * Provides debug keys that only act while GameManager.cheatsOn is set. Start caches both ships,
 * their tile managers and their cannon lists from InGameManager slots 0 and 1. Update then polls
 * keys each frame. O and P deal maxHealth damage to ship A or B. Keypad 1 to 6 pick one of six
 * projectile prefabs, and a held modifier decides whether the projectile is fired or spawned. T
 * flips cannon targeting, and the CC button rotates player numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;


public class Cheats : MonoBehaviour
{
    int lastPlayerNumber;
    GameObject ship1, ship2;
    public GameObject drunkenBallz, explosiveBallz, fireBallz, slimeBallz, tauntBallz, monkeyBallz;

    ShipTileManager tileManagerA, tileManagerB;
    List<ProjectileDeliverySystem> cannonsA, cannonsB;

    public Transform placeHolderShipA, placeHolderShipB, faucetPlaceholder;

    public static Cheats Instance = null;

    /// <summary>
    /// Only the first instance claims the static Instance; later ones leave it unchanged but stay
    /// alive.
    /// </summary>
    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    /// <summary>
    /// InGameManager must already have both ships and tile managers filled in, since Start reads
    /// indexes 0 and 1 directly.
    /// </summary>
    void Start()
    {
        ship1 = InGameManager.Instance.ships[0];
        ship2 = InGameManager.Instance.ships[1];
        tileManagerA = InGameManager.Instance.shipsTileManager[0].GetComponent<ShipTileManager>();
        tileManagerB = InGameManager.Instance.shipsTileManager[1].GetComponent<ShipTileManager>();
        cannonsA = tileManagerA.GetCannonList();
        cannonsB = tileManagerB.GetCannonList();
    }

    /// <summary>
    /// Creates two copies of the prefab, one at each ship's placeholder.
    /// </summary>
    public void Spawn(GameObject go)
    {
        Instantiate(go, placeHolderShipA.position, placeHolderShipA.rotation);
        Instantiate(go, placeHolderShipB.position, placeHolderShipB.rotation);
    }
    public void ShootFromShipA(Item item)
    {
        // The item must be a DeliverableItem, because the cast throws InvalidCastException
        // otherwise. The same item is handed to every cannon on the ship.
        foreach (ProjectileDeliverySystem cannon in cannonsA)
            cannon.Deliver((DeliverableItem)item);
    }
    public void ShootFromShipB(Item item)
    {
        foreach (ProjectileDeliverySystem cannon in cannonsB)
            cannon.Deliver((DeliverableItem)item);
    }
    public void ShootFromBothShips(Item item)
    {
        ShootFromShipA(item);
        ShootFromShipB(item);
    }
    // Update is called once per frame
    void Update()
    {
        if (GameManager.Instance.cheatsOn == true)
        {
            if (Input.GetKeyDown(KeyCode.O))    //Reduces the shipA health to 0 (O)
            {
                ship1.GetComponent<ShipHealth>().ShipTakeDamage(ship1.GetComponent<ShipHealth>().maxHealth);
            }
            if (Input.GetKeyDown(KeyCode.P))    //Reduces the ShipB health to 0 (P)
            {
                ship2.GetComponent<ShipHealth>().ShipTakeDamage(ship2.GetComponent<ShipHealth>().maxHealth);
            }

            // The modifier must be held when the number key goes down. The else-if order gives
            // Keypad0 priority over KeypadPeriod and KeypadEnter. With no modifier, the number key
            // spawns the prefab at both placeholders instead, so Keypad0 plus Keypad3 fires
            // fireBallz from every cannon of both ships.
            if (Input.GetKey(KeyCode.Keypad0) && Input.GetKeyDown(KeyCode.Keypad1)) //Drunken Ball
            {
                ShootFromBothShips(drunkenBallz.GetComponent<RealItem>().GetItem());
            }
            else if(Input.GetKey(KeyCode.KeypadPeriod) && Input.GetKeyDown(KeyCode.Keypad1))
            {
                ShootFromShipA(drunkenBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadEnter) && Input.GetKeyDown(KeyCode.Keypad1))
            {
                ShootFromShipB(drunkenBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKeyDown(KeyCode.Keypad1))
            {
                Spawn(drunkenBallz);
            }

            if (Input.GetKey(KeyCode.Keypad0) && Input.GetKeyDown(KeyCode.Keypad2)) //Bomb Ball
            {
                ShootFromBothShips(explosiveBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadPeriod) && Input.GetKeyDown(KeyCode.Keypad2))
            {
                ShootFromShipA(explosiveBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadEnter) && Input.GetKeyDown(KeyCode.Keypad2))
            {
                ShootFromShipB(explosiveBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKeyDown(KeyCode.Keypad2))
            {
                Spawn(explosiveBallz);
            }

            if (Input.GetKey(KeyCode.Keypad0) && Input.GetKeyDown(KeyCode.Keypad3)) //Fire Ball
            {
                ShootFromBothShips(fireBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadPeriod) && Input.GetKeyDown(KeyCode.Keypad3))
            {
                ShootFromShipA(fireBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadEnter) && Input.GetKeyDown(KeyCode.Keypad3))
            {
                ShootFromShipB(fireBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKeyDown(KeyCode.Keypad3))
            {
                Spawn(fireBallz);
            }

            if (Input.GetKey(KeyCode.Keypad0) && Input.GetKeyDown(KeyCode.Keypad4))       //Slime Ball
            {
                ShootFromBothShips(slimeBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadPeriod) && Input.GetKeyDown(KeyCode.Keypad4))
            {
                ShootFromShipA(slimeBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadEnter) && Input.GetKeyDown(KeyCode.Keypad4))
            {
                ShootFromShipB(slimeBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKeyDown(KeyCode.Keypad4))
            {
                Spawn(slimeBallz);
            }

            if (Input.GetKey(KeyCode.Keypad0) && Input.GetKeyDown(KeyCode.Keypad5))       //Taunt Ball
            {
                ShootFromBothShips(tauntBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadPeriod) && Input.GetKeyDown(KeyCode.Keypad5))
            {
                ShootFromShipA(tauntBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadEnter) && Input.GetKeyDown(KeyCode.Keypad5))
            {
                ShootFromShipB(tauntBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKeyDown(KeyCode.Keypad5))
            {
                Spawn(tauntBallz);
            }

            if (Input.GetKey(KeyCode.Keypad0) && Input.GetKeyDown(KeyCode.Keypad6))       //Monkey Ball
            {
                ShootFromBothShips(monkeyBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadPeriod) && Input.GetKeyDown(KeyCode.Keypad6))
            {
                ShootFromShipA(monkeyBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKey(KeyCode.KeypadEnter) && Input.GetKeyDown(KeyCode.Keypad6))
            {
                ShootFromShipB(monkeyBallz.GetComponent<RealItem>().GetItem());
            }
            else if (Input.GetKeyDown(KeyCode.Keypad6))
            {
                Spawn(monkeyBallz);
            }

            // Each cannon's flag is flipped on its own, so cannons that already differ stay
            // different. Every cannon object needs a CannonScript.
            if (Input.GetKeyDown(KeyCode.T)) //toggle targeting mode on cannons
            {
                foreach (ProjectileDeliverySystem c in cannonsA)
                {
                    var cannon = c.GetComponent<CannonScript>();
                    cannon.isTargetingEnabled = !cannon.isTargetingEnabled;
                }
                foreach (ProjectileDeliverySystem c in cannonsB)
                {
                    var cannon = c.GetComponent<CannonScript>();
                    cannon.isTargetingEnabled = !cannon.isTargetingEnabled;
                }
            }
            // For four players holding numbers a, b, c and d, lastPlayerNumber becomes d and
            // player 3 takes a. The loop then gives player 0 b and player 1 c, and player 2 takes
            // d, leaving b, c, d, a, a rotation by one. Indexes 0 to 3 are read whatever
            // numberOfPlayers is.
            if (Input.GetButtonDown("CC")) //change numbers
            {
                lastPlayerNumber = InGameManager.Instance.GetPlayer(GameManager.Instance.numberOfPlayers - 1).GetComponent<PlayerController>().playerNumber;
                InGameManager.Instance.GetPlayer(3).GetComponent<PlayerController>().playerNumber = InGameManager.Instance.GetPlayer(0).GetComponent<PlayerController>().playerNumber;
                for (int i = 0; i < 2; i++)
                {
                    InGameManager.Instance.GetPlayer(i).GetComponent<PlayerController>().playerNumber = InGameManager.Instance.GetPlayer(i + 1).GetComponent<PlayerController>().playerNumber;
                }
                InGameManager.Instance.GetPlayer(2).GetComponent<PlayerController>().playerNumber = lastPlayerNumber;
            }
        }
    }
}
