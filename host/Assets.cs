/*
 * Makes silent stereo audio clips, named empty sprites and coloured Standard-shader materials on
 * demand, and builds the single SoundManager prefab from four name tables. RegisterResources
 * creates the prefab, adds a SoundManager, fills its three playlists, water clip and effect list,
 * and only then registers the prefab with Engine under "SoundManager".
 */
using System.Collections.Generic;
using UnityEngine;

namespace HappyHarbor
{
    /// <summary>Blank art (named placeholders) and the resources the code loads by path.</summary>
    public static class Assets
    {
        static readonly string[] menuSongs = { "MenuSong1", "MenuSong2" };
        static readonly string[] gameSongs = { "BattleSong1", "BattleSong2", "BattleSong3" };
        static readonly string[] victorySongs = { "VictorySong" };
        static readonly string[] effects =
        {
            "AlarmBell", "BigBomb", "Bomb", "ByePirate", "Cannon1", "Cannon2", "Champagne", "Crafting", "Crafting2",
            "Credits", "Fart", "Fire", "Forge", "FurnaceExplosion", "Fuse", "HiPirate", "Mermaid", "PickDrop", "Repair",
            "Rolling", "ShipDestruct0", "ShipDestruct1", "ShipDestruct2", "ShipDestruct3", "Slime", "Splash", "Stuck",
            "SuddenDeathMusic", "Thunder", "TidalWave", "WaterHit0", "WaterHit1", "Drink", "Eat", "Explosion"
        };

        /// <summary>
        /// The sample count is seconds times 44100, truncated to an int: 1f gives 44100 samples per
        /// channel, and 120f gives 5292000. Clips are two-channel at 44100 Hz and are not streamed.
        /// </summary>
        public static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false); }
        public static Sprite Sprite(string name) { return new Sprite { name = name }; }
        public static Material Material(string name, Color color) { return new Material(Shader.Find("Standard")) { name = name, color = color }; }

        public static void RegisterResources()
        {
            GameObject prefab = Engine.Prefab("SoundManager");
            SoundManager sound = prefab.AddComponent<SoundManager>();
            // The playlists are stored in a fixed order: menu songs, then battle songs, then
            // victory songs.
            sound.clips = new[] { Playlist(menuSongs), Playlist(gameSongs), Playlist(victorySongs) };
            sound.waterClip = Clip("Water", 30f);
            sound.clipsSFX = new List<AudioClip>();
            // Effects whose names end in "Music", plus "Credits" and "Mermaid", get 60-second
            // clips, so "SuddenDeathMusic" lasts 60 s. Every other effect, such as "Bomb", lasts 1
            // s.
            foreach (string name in effects)
                sound.clipsSFX.Add(Clip(name, name.EndsWith("Music") || name == "Credits" || name == "Mermaid" ? 60f : 1f));
            Engine.AddResource("SoundManager", prefab);
        }

        static clipList Playlist(string[] songs)
        {
            clipList list = new clipList();
            // Each song becomes a 120-second clip, appended to clipsBackground in table order.
            foreach (string song in songs) list.clipsBackground.Add(Clip(song, 120f));
            return list;
        }
    }
}
