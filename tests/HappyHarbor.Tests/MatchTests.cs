/*
 * Runs whole matches in artScene through the Harness command runner and checks decks, pirates, the
 * countdown, movement, station highlight, carrying, character switching, death and respawn,
 * rolling barrels and the pause menu. StartMatch writes the lobby's outcome straight into
 * GameManager's controller settings, sets the next game state and waits through loading and
 * optionally the countdown. Tests then steer pad 1's pirate with timed axis and button commands
 * and assert on the printed tree, sounds and component fields.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace HappyHarbor.Tests
{
    /// <summary>The match ("artScene"), part 1: decks, pirates, countdown, moving, highlight, carrying, switching, dying, barrels, pause.</summary>
    public class MatchTests : Harness
    {
        /// <summary>
        /// The lobby's result (COOPMenu: pads 1, 2 on the left ship, 3, 4 on the right, the given players left as inactive
        /// grey pirates of model 0), then "No" to the tutorial: the loading screen, the match, the 3-2-1 countdown.
        /// </summary>
        string StartMatch(bool countdown = true, params int[] inactive)
        {
            // Both controllers and standardControllerSettings get the same values; no menu button
            // is clicked, only nextGS and the waits bring the match. The countdown flag comes
            // before the inactive pad numbers, so a call with inactive pads names it, as in
            // StartMatch(false, 2).
            GameManager gm = GameManager.Instance;
            for (int i = 0; i < 4; i++)
            {
                bool off = inactive.Contains(i + 1);
                Color color = off ? Color.grey : gm.controllers[i].GetColor();
                // Pads 1 and 2 go to team 1, pads 3 and 4 to team 2; an inactive pad gets grey and
                // model 0, any other pad model i + 1, so pad 3 gets model 3.
                gm.controllers[i].SetController(i + 1, i < 2 ? 1 : 2, color, off, off ? 0 : i + 1);
                gm.standardControllerSettings[i].SetController(i + 1, i < 2 ? 1 : 2, color, off, off ? 0 : i + 1);
            }
            gm.nextGS = GameManager.GameState.gamescene;
            // 5.2 s covers loading; 3.1 s more passes the 3-2-1 countdown, and the text printed
            // over both is returned.
            return Run("wait 5.2", countdown ? "wait 3.1" : "wait 0");
        }

        /// <summary>
        /// First pirate whose playerNumber matches; since switching character hands the number to
        /// another body, this follows what a pad controls now, and First throws if no pirate has
        /// it.
        /// </summary>
        static PlayerController Pirate(int player) { return Object.FindObjectsOfType<PlayerController>().First(p => p.playerNumber == player); }
        string Layout() { return System.Text.RegularExpressions.Regex.Match(Run("show ShipA/Deck"), @"layout=(\S+)").Groups[1].Value; }

        [Fact]
        public void DecksAreBuiltFromALayoutFileAndTheNextMatchTakesAnother()
        {
            StartMatch(false);
            string first = Layout();
            string[] lines = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Assets", "Scripts", "Layouts", first));
            // The last seven lines of the layout file are the deck rows, indexed as
            // rows[row][column]; only N and U cells are compared with the tile types.
            string[] rows = lines.Skip(lines.Length - 7).ToArray();
            foreach (string ship in new[] { "ShipA", "ShipB" })
            {
                ShipTile[] tiles = GameObject.Find(ship + "/Deck").GetComponentsInChildren<ShipTile>();
                // Seven rows of seven tiles per deck, and one row detector per row, numbered 0 to
                // 6.
                Assert.Equal(49, tiles.Length);
                foreach (ShipTile t in tiles.Where(t => "NU".Contains(rows[t.row][t.column])))
                    Assert.Equal(MatchScene.TileCodes[rows[t.row][t.column]], t.tileType);
                Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, GameObject.Find(ship + "/Deck").GetComponentsInChildren<TileRowDetector>().Select(r => r.tileRow));
                // When the file's first line is True, its sixth line gives the number of moving
                // barrels per ship; otherwise none are expected.
                Assert.Equal(lines[0] == "True" ? int.Parse(lines[5]) : 0, GameObject.Find(ship).GetComponentsInChildren<MovingBarrel>().Length);
            }
            string shown = Run("show ShipA");
            // Showing a deck leaves its tiles sharing their one material.
            MeshRenderer[] looks = GameObject.Find("ShipA/Deck").GetComponentsInChildren<ShipTile>().Where(t => t.tileType == Tiles.Normal).Select(t => t.GetComponent<MeshRenderer>()).ToArray();
            // Two normal tiles must share the very same material object after show has read the
            // deck.
            Assert.Same(looks[0].sharedMaterials[0], looks[1].sharedMaterials[0]);
            Assert.Matches(@"TileRowHitbox\(Clone\)  .*  row=3\n    NormalTile\(Clone\)  .*  tile=Normal row=3 column=0\n", shown);
            // One stairs blocker per True among the file's third and fourth lines; splitting on
            // the name counts occurrences.
            Assert.Equal((lines[2] == "True" ? 1 : 0) + (lines[3] == "True" ? 1 : 0), shown.Split("StairsBlocker(Clone)").Length - 1);

            // Back to the menu through the pause menu, then a second match is expected to take a
            // different layout file.
            Run("wait 3.1", "press Pause_1", "click Canvas/Pause/PauseMenu/MainMenuButton", "wait 0.1");
            StartMatch(false);
            Assert.NotEqual(first, Layout());
            NoErrors();
        }

        [Fact]
        public void PiratesSpawnOnTheirShipsWithTheLobbysTeamsColoursAndModels()
        {
            // Pad 2 inactive: its pirate is grey and uses model 0, printed as Pirate1, while
            // another pad's model n shows as Pirate(n+1), so pad 3 appears as Pirate4.
            StartMatch(false, 2);
            GameManager gm = GameManager.Instance;
            for (int player = 1; player <= 4; player++)
            {
                PlayerController p = Pirate(player);
                Assert.Equal(player <= 2 ? "ShipA" : "ShipB", p.transform.parent.name);
                Assert.Equal(player <= 2 ? 1 : 2, p.playerTeam);
                Assert.Equal(player == 2, p.isInactive);
                Assert.Equal("Pirate" + (player == 2 ? 1 : player + 1) + "(Clone)", p.name);
                Assert.Equal(gm.controllers[player - 1].GetColor(), p.transform.Find("pirate").GetComponent<MeshRenderer>().materials[0].color);
            }
            Assert.InRange(Vector3.Distance(new Vector3(-0.8f, 0, 0), Pirate(1).transform.localPosition), 0f, 0.2f);
            Assert.Equal(Color.grey, Pirate(2).transform.Find("pirate").GetComponent<MeshRenderer>().materials[0].color);
            NoErrors();
        }

        [Fact]
        public void CountdownHoldsThePiratesThenLetsThemMoveAndStartsTheClock()
        {
            StartMatch(false);
            Assert.Equal("3", Find<UnityEngine.UI.Text>("Canvas/Countdown/Text").text);
            // Pad 1 holds right during the countdown; after a second the pirate is still at -0.8
            // and canMove is false.
            Run("axis Horizontal_1 1", "wait 1");
            Assert.Equal(-0.8f, Pirate(1).transform.localPosition.x, 1);
            Assert.False(Pirate(1).canMove);
            // The stick is still held: once the countdown ends pausing is allowed and the pirate
            // moves, and one second later the clock reads 02 : 59.
            Run("wait 2.5");
            Assert.True(GameManager.Instance.isAbleToPause);
            Assert.Null(GameObject.Find("Canvas/Countdown"));
            Assert.True(Pirate(1).transform.localPosition.x > -0.5f);
            Assert.Contains("ClockText  (0, 0, 0)  text=\"02 : 59\"", Run("wait 1", "show Canvas/EventsUi"));
            NoErrors();
        }

        [Fact]
        public void PirateWalksAndTurnsOnTheDeckAndDashes()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            Run("axis Horizontal_1 1", "wait 0.4", "axis Horizontal_1 0");
            Assert.True(p.transform.localPosition.x > -0.4f);
            Assert.InRange(p.transform.localPosition.y, -0.2f, 0.2f);
            // Walking right turns the pirate to face +x and raises dust at its DustPoint.
            Assert.Equal(1f, p.transform.forward.x, 1);
            Assert.Contains("playerParticles(Clone)  (-1", Run("show ShipA/" + p.name + "/DustPoint"));
            Assert.Contains("emitting", Run("show ShipA/" + p.name + "/DustPoint"));
            Run("wait 1");
            float before = p.transform.localPosition.x;
            // In a match pad 1's Back is a dash: the Fart sound plays and the pirate covers more
            // than one unit in 0.2 s.
            string dash = Run("press Back_1", "wait 0.2");
            Assert.Contains("[sound] Fart", dash);
            Assert.True(p.transform.localPosition.x - before > 1f);
            Run("axis Vertical_1 -1", "wait 1", "axis Vertical_1 0", "wait 1");
            Assert.InRange(p.transform.localPosition.y, -0.2f, 0.2f);
            // Holding the stick down turns the pirate to face -z while its local height stays near
            // 0.
            Assert.Equal(-1f, p.transform.forward.z, 1);
            NoErrors();
        }

        [Fact]
        public void OnlyTheNearestStationInViewIsHighlighted()
        {
            StartMatch();
            Color iron = Find<MeshRenderer>("ShipA/IronSpawner").materials[0].color;
            Assert.True(Find<SpawnerScript>("ShipA/IronSpawner").highlighted);
            Assert.False(Find<SpawnerScript>("ShipA/RumSpawner").highlighted);
            Run("axis Horizontal_1 -1", "wait 0.2", "axis Horizontal_1 0", "axis Vertical_1 1", "wait 0.3", "axis Vertical_1 0", "wait 0.5");
            Assert.True(Find<SpawnerScript>("ShipA/RumSpawner").highlighted);
            Assert.False(Find<SpawnerScript>("ShipA/IronSpawner").highlighted);
            Assert.NotEqual(iron, Find<MeshRenderer>("ShipA/IronSpawner").materials[0].color);
            Assert.Matches(@"RumSpawner  .*  color=rgb\(0.7, 0.7, 0.75\)", Run("show ShipA/RumSpawner"));
            NoErrors();
        }

        [Fact]
        public void PiratesTakeFromAStationPutOnATableAndABarrelAndThrowIntoTheBarrel()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            // The station yields nothing on the first two presses and an Iron on the third, with
            // the PickDrop sound.
            Run("press PickUp_1", "press PickUp_1");
            Assert.Null(p.heldObj);
            Assert.Contains("[sound] PickDrop", Run("press PickUp_1"));
            Assert.Equal("Iron", p.heldObj.itemName);

            Run("axis Vertical_1 -1", "wait 0.5", "axis Vertical_1 0", "wait 0.5", "press PickUp_1", "wait 0.1");
            Assert.Null(p.heldObj);
            // The table reports holding Iron with the item as its child, and an item panel shows
            // the iron icon.
            Assert.Matches(@"Table1  .*holds=Iron.*\n  Iron\(Clone\)", Run("show ShipA/Table1"));
            Assert.Contains("image=IronIcon", Run("show Canvas/ItemPanel(Clone)"));
            Run("press PickUp_1");
            Assert.Equal("Iron", p.heldObj.itemName);

            Run("axis Horizontal_1 1", "wait 0.4", "axis Horizontal_1 0", "wait 1", "axis Vertical_1 -1", "wait 0.3", "axis Vertical_1 0", "wait 0.5");
            Run("press PickUp_1");
            Assert.Equal("Iron", Find<TableScript>("ShipA/Barrel").ownedItem.itemName);
            Run("press PickUp_1");
            Assert.Null(Find<TableScript>("ShipA/Barrel").ownedItem);

            // After a short step up, pad 1 presses PickUp and the Iron is expected to be thrown
            // into the barrel, leaving no loose Interactable item.
            Run("axis Vertical_1 1", "wait 0.15", "axis Vertical_1 0", "wait 1", "press PickUp_1", "wait 0.5");
            Assert.Null(p.heldObj);
            Assert.Equal("Iron", Find<TableScript>("ShipA/Barrel").ownedItem.itemName);
            Assert.DoesNotContain(Object.FindObjectsOfType<RealItem>(), i => i.CompareTag("Interactable"));
            NoErrors();
        }

        [Fact]
        public void AnItemDroppedOnTheDeckLiesThereUntilPickedUp()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            Run("press PickUp_1", "press PickUp_1", "press PickUp_1", "axis Horizontal_1 -1", "wait 0.4", "axis Horizontal_1 0", "wait 1");
            Run("press PickUp_1", "wait 1");
            Assert.Null(p.heldObj);
            RealItem loose = Object.FindObjectsOfType<RealItem>().Single(i => i.CompareTag("Interactable"));
            Assert.Equal("Iron", loose.ownedItem.itemName);
            // A dropped item rests between 0.1 and 0.4 above ship A's origin and is printed as a
            // root object until picked up.
            Assert.InRange(loose.transform.position.y - GameObject.Find("ShipA").transform.position.y, 0.1f, 0.4f);
            Assert.Matches(@"(?m)^Iron\(Clone\)  .*  holds=Iron", Run("show"));
            Run("press PickUp_1", "wait 0.1");
            Assert.Equal("Iron", p.heldObj.itemName);
            Assert.DoesNotMatch(@"(?m)^Iron\(Clone\)", Run("show"));
            NoErrors();
        }

        [Fact]
        public void PlacingOnAFullTableIsRefusedAndTheItemStaysInHand()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            Run("press PickUp_1", "press PickUp_1", "press PickUp_1", "axis Vertical_1 -1", "wait 0.5", "axis Vertical_1 0", "wait 0.5", "press PickUp_1");
            // After a 5 s wait the station gives a second Iron; the table still holds the first,
            // so placing is refused without the PickDrop sound.
            Run("axis Vertical_1 1", "wait 0.5", "axis Vertical_1 0", "wait 5", "press PickUp_1", "press PickUp_1", "press PickUp_1");
            Assert.Equal("Iron", p.heldObj.itemName);
            Run("axis Vertical_1 -1", "wait 0.5", "axis Vertical_1 0", "wait 0.5");
            Assert.DoesNotContain("[sound] PickDrop", Run("press PickUp_1", "wait 0.1"));
            Assert.Equal("Iron", p.heldObj.itemName);
            Assert.Equal("Iron", Find<TableScript>("ShipA/Table1").ownedItem.itemName);
            NoErrors();
        }

        [Fact]
        public void ASupplyStationGivesNothingDuringItsCooldown()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            Run("press PickUp_1", "press PickUp_1", "press PickUp_1", "axis Vertical_1 -1", "wait 0.5", "axis Vertical_1 0", "wait 0.5", "press PickUp_1");
            // Three more presses only 0.5 s later yield nothing: the station prints presses=0/3
            // cooldown, and gives Iron again 4 s later.
            Run("axis Vertical_1 1", "wait 0.5", "axis Vertical_1 0", "wait 0.5", "press PickUp_1", "press PickUp_1", "press PickUp_1");
            Assert.Null(p.heldObj);
            Assert.Contains("presses=0/3 cooldown", Run("show ShipA/IronSpawner"));
            Run("wait 4", "press PickUp_1", "press PickUp_1", "press PickUp_1");
            Assert.Equal("Iron", p.heldObj.itemName);
            NoErrors();
        }

        [Fact]
        public void TheRandomCrateRefillsAfterItsTime()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            Run("axis Horizontal_1 1", "wait 0.4", "axis Horizontal_1 0", "wait 1", "axis Vertical_1 1", "wait 1", "axis Vertical_1 0", "wait 0.5");
            // The crate's item is read before pickup to check that the very same item ends in the
            // pirate's hands, and within 5 s the crate logs and holds a new one.
            Item inCrate = Find<RandomSpawnerScript>("ShipA/RandomCrate").ownedItem;
            Assert.Contains("[log] Started generating item", Run("press PickUp_1"));
            Assert.Same(inCrate, p.heldObj);
            Assert.Matches("RandomCrate  .*  empty", Run("show ShipA/RandomCrate"));
            Assert.Contains("[log] Item generated", Run("wait 5"));
            Assert.NotNull(Find<RandomSpawnerScript>("ShipA/RandomCrate").ownedItem);
            NoErrors();
        }

        [Fact]
        public void ChangeCharacterSwitchesToTheTeamsInactivePirate()
        {
            StartMatch(true, 2);
            PlayerController first = Pirate(1), other = Pirate(2);
            // Pad 1 swaps into the team's inactive pirate: the old body turns inactive and grey,
            // Pirate(1) now finds the other one, and only the new body walks.
            Run("press ChangeCharacter_1", "wait 0.1");
            Assert.True(first.isInactive);
            Assert.False(other.isInactive);
            Assert.Same(other, Pirate(1));
            Assert.Equal(Color.grey, first.transform.Find("pirate").GetComponent<MeshRenderer>().materials[0].color);
            Run("axis Horizontal_1 1", "wait 0.4", "axis Horizontal_1 0");
            Assert.True(other.transform.localPosition.x > 4.2f);
            Assert.Equal(-0.8f, first.transform.localPosition.x, 1);
            NoErrors();
        }

        [Fact]
        public void WithoutAnInactiveTeammateChangeCharacterDoesNothing()
        {
            StartMatch();
            Run("press ChangeCharacter_1", "wait 0.1");
            Assert.False(Pirate(1).isInactive);
            Assert.Equal(-0.8f, Pirate(1).transform.localPosition.x, 1);
            NoErrors();
        }

        [Fact]
        public void APirateOverboardDropsItsItemAndRespawnsWhenTheBarFills()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            Run("press PickUp_1", "press PickUp_1", "press PickUp_1");
            // Walking right off the deck with Iron in hand: ByePirate plays, the pirate no longer
            // holds the item, it is Dead with a ghost and a radial bar filling.
            string fall = Run("axis Horizontal_1 1", "wait 1.5", "axis Horizontal_1 0", "wait 1.5");
            Assert.Contains("[sound] ByePirate", fall);
            Assert.Null(p.heldObj);
            Assert.Contains(PlayerStatus.Dead, p.StatusEffects);
            Assert.Contains("Ghost(Clone)", fall + Run("show"));
            Assert.Matches(@"ProgressBar\(Clone\)  .*\n    Loading  .*image=RadialBar fill=0\.\d", Run("show Canvas/PanelUi"));
            // Within 5 s more the pirate respawns near local (-4, 0, 4) with HiPirate, no status
            // effects and 200 hit points.
            string back = Run("wait 5");
            Assert.Contains("[sound] HiPirate", back);
            Assert.Empty(p.StatusEffects);
            Assert.InRange(Vector3.Distance(new Vector3(-4, 0, 4), p.transform.localPosition), 0f, 0.2f);
            Assert.Equal(200f, p.hitPoints);
            NoErrors();
        }

        [Fact]
        public void DamageLowersHealthAndItsColourAndAtZeroThePirateDiesAndComesBack()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            MeshRenderer look = p.transform.Find("pirate").GetComponent<MeshRenderer>();
            p.DamageSelf(100);
            Assert.Equal(100f, p.hitPoints);
            // At 100 of 200 hit points the second material's colour is expected halfway between
            // LowHpColor and HealthyColor; both sides go through Show.C before comparing.
            Assert.Equal(Show.C(Color.Lerp(p.LowHpColor, p.HealthyColor, 0.5f)), Show.C(look.materials[1].color));
            // 150 more damage takes the pirate past zero: it dies, shows a ghost, hides its mesh,
            // and 10.5 s later is back at HealthyColor.
            p.DamageSelf(150);
            Assert.Contains("Ghost(Clone)", Run("wait 0.1", "show"));
            Assert.Contains(PlayerStatus.Dead, p.StatusEffects);
            Assert.False(look.enabled);
            Run("wait 10.5");
            Assert.Empty(p.StatusEffects);
            Assert.Equal(Show.C(p.HealthyColor), Show.C(look.materials[1].color));
            NoErrors();
        }

        [Fact]
        public void ARollingBarrelRollsAfterItsTimeAndKnocksOutThePirateInItsWay()
        {
            // currentLayout is set to 0 by reflection before the match builds its decks.
            typeof(ShipTileManager).GetField("currentLayout", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, 0);
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The match is built under German culture, whose decimal separator is a comma, and the
            // previous culture is restored right after.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            StartMatch();
            System.Globalization.CultureInfo.CurrentCulture = culture;
            // At 20 s the barrel still waits and pad 1's pirate is untouched; by 28 s it has
            // rolled, knocking the pirate out so it cannot move, and 3 s later the knockout is
            // gone.
            Assert.Contains("waiting", Run("wait 20", "show ShipA/RollingBarrel(Clone)/Barrel"));
            Assert.DoesNotContain(PlayerStatus.Knockout, Pirate(1).StatusEffects);
            string roll = Run("wait 8", "show ShipA/RollingBarrel(Clone)/Barrel");
            Assert.Contains("[sound] Rolling", roll);
            Assert.Contains(PlayerStatus.Knockout, Pirate(1).StatusEffects);
            Assert.False(Pirate(1).canMove);
            Run("wait 3");
            Assert.DoesNotContain(PlayerStatus.Knockout, Pirate(1).StatusEffects);
            NoErrors();
        }

        [Fact]
        public void PauseStopsTimeAndItsPagesAndButtonsWork()
        {
            StartMatch();
            Run("press PickUp_1", "press PickUp_1", "press PickUp_1");
            Assert.Contains("playing=PickDrop", Run("show ShipA/" + Pirate(1).name));
            // Pausing sets timeScale to 0, stops the PickDrop sound, hides EventsUi and keeps the
            // pirate still though the stick stays held for 2 s.
            string paused = Run("press Pause_1", "axis Horizontal_1 1", "wait 2", "show");
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("ResumeButton  (0, 0, 0)  image=none  [selected]", paused);
            Assert.DoesNotContain("playing=PickDrop", paused);
            Assert.DoesNotContain("EventsUi", paused);
            Assert.Equal(-0.8f, Pirate(1).transform.localPosition.x, 1);

            Assert.Contains("SettingsMenu", Run("click Canvas/Pause/PauseMenu/SettingsButton", "show Canvas/Pause"));
            Run("wait 0.1", "set Canvas/Pause/SettingsMenu/Music/Slider 0.3", "set Canvas/Pause/SettingsMenu/Effects/Slider 0.2", "wait 0.1");
            Assert.Equal((0.3f, 0.2f), (SoundManager.Instance.volumeBackground, SoundManager.Instance.volumeSFX));
            Assert.Contains("PauseMenu", Run("press Back_1", "show Canvas/Pause"));
            // The recipe book in pause opens on the first forge button; Back_2 returns to the
            // pause menu with Resume selected.
            Assert.Matches(@"RecipeForgeButton\(Clone\)  \(0, 0, 0\)  image=none  \[selected\]\n +Text.*ExplosiveShot", Run("click Canvas/Pause/PauseMenu/RecipesButton", "show Canvas/Pause"));
            Assert.Contains("ResumeButton  (0, 0, 0)  image=none  [selected]", Run("press Back_2", "show Canvas/Pause"));
            // Resuming restores timeScale 1, the sound and EventsUi, and the still-held stick
            // moves the pirate again.
            string resumed = Run("press Back_1", "wait 0.5", "show");
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("playing=PickDrop", resumed);
            Assert.Contains("EventsUi", resumed);
            Assert.True(Pirate(1).transform.localPosition.x > -0.6f);

            // Pad 3 can also pause, and its main menu button loads MainMenu and clears
            // gameIsPaused.
            Run("axis Horizontal_1 0", "press Pause_3");
            Assert.Contains("[scene] MainMenu", Run("click Canvas/Pause/PauseMenu/MainMenuButton", "wait 0.1"));
            Assert.False(GameManager.Instance.gameIsPaused);
            NoErrors();
        }
    }
}
