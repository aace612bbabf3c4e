/*
 * A BepInEx plugin that removes or changes room liquids, rain, waterfalls, snow and blizzards,
 * based on toggles in a Remix options menu. When the game finishes loading its mods, the plugin
 * creates the shared RemixMenu and then hooks three Room methods, all of which read that menu.
 * Room_LoadFromDataString takes over room loading entirely: it parses the room text itself, picks
 * a water level from the toggles, and finishes with Loaded() without calling orig.
 * Room_SlugcatGamemodeUniqueRoomSettings clears rain, drips and snow settings around the original
 * call. Room_AddObject filters snow and blizzard objects out before they reach the room.
 */
using System;
using System.Globalization;
using BepInEx;
using Menu;
using Menu.Remix;
using MoreSlugcats;
using Menu.Remix.MixedUI;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RWCustom;

namespace Beached;

[BepInPlugin("CyleRa.Beached", "Beached", "1.1.0")]
public class Beached : BaseUnityPlugin
{
    /// <summary>
    /// Shared by every hook and null until OnModsInit runs; the room hooks that read it are
    /// attached only after it has been assigned.
    /// </summary>
    public static OptionsMenu RemixMenu;
    private bool IsInit;

    public Beached()
    {
    }

    /// <summary>
    /// Computes the 32-bit FNV-1a hash: it starts from the offset basis, then for each char it XORs
    /// the char in and multiplies by the FNV prime, with uint arithmetic wrapping mod 2^32. A null
    /// string returns 0. The cell-flag switch in Room_LoadFromDataString switches on these values.
    /// </summary>
    public static uint ComputeStringHash(string s)
    {
        uint hash = 0u;
        if (s != null)
        {
            hash = 2166136261u;
            for (int i = 0; i < s.Length; i++)
            {
                hash = (s[i] ^ hash) * 16777619u;
            }
        }

        return hash;
    }

    /// <summary>
    /// Returns the removal toggle for the room's liquid, so true means "remove it". A room with any
    /// LethalWater effect answers with AcidBool; otherwise a room with VoidSea answers with
    /// VoidBool; any other room answers with WaterBool. LethalWater is checked first, so a room
    /// with both effects follows AcidBool.
    /// </summary>
    public static bool CheckLiquid(Room self)
    {
        if (self.roomSettings.GetEffectAmount(RoomSettings.RoomEffect.Type.LethalWater) > 0)
        {
            return RemixMenu.AcidBool.Value;
        }
        else
        {
            if (self.roomSettings.GetEffectAmount(RoomSettings.RoomEffect.Type.VoidSea) > 0)
            {
                return RemixMenu.VoidBool.Value;
            }
            else
            {
                return RemixMenu.WaterBool.Value;
            }
        }
    }

    private void OnEnable()
    {
        // Only OnModsInit is hooked here; the room hooks wait until the options menu exists.
        On.RainWorld.OnModsInit += RainWorldOnOnModsInit;
    }

    private void RainWorldOnOnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
    {
        orig(self);
        // The hooks are added once even though OnModsInit can fire again. IsInit is set only after
        // all the room hooks succeed.
        if (!IsInit)
        {
            RemixMenu = new OptionsMenu(this);

            // A failure to register the menu is logged and swallowed, so the room hooks are still
            // attached and RemixMenu still holds the new instance.
            try
            {
                MachineConnector.SetRegisteredOI("CyleRa.Beached", RemixMenu);
            }

            catch (Exception ex)
            {
                Debug.Log("Beached: Hook_OnModsInit options failed init error " + RemixMenu + ex);
                Logger.LogError(ex);
            }

            try
            {
                On.Room.LoadFromDataString += Room_LoadFromDataString;
                On.Room.SlugcatGamemodeUniqueRoomSettings += Room_SlugcatGamemodeUniqueRoomSettings;
                On.Room.AddObject += Room_AddObject;
                IsInit = true;
            }

            catch (Exception ex)
            {
                Logger.LogError(ex);
                // Rethrowing after logging leaves IsInit false and passes the error to the game's
                // OnModsInit caller.
                throw;
            }
        }
    }


    /// <summary>
    /// The object reaches the room only when the room has a game and the object is neither a
    /// SnowSource while SnowBool is on nor a LocalBlizzard while BlizzardBool is on. Anything else
    /// is dropped without a call to orig.
    /// </summary>
    private void Room_AddObject(On.Room.orig_AddObject orig, Room self, UpdatableAndDeletable obj)
    {
        if (self.game != null)
        {
            if (!(obj is SnowSource) || !RemixMenu.SnowBool.Value)
            {
                if (!(obj is LocalBlizzard) || !RemixMenu.BlizzardBool.Value)
                {
                    orig(self, obj);
                }
            }
        }
    }
    private void Room_SlugcatGamemodeUniqueRoomSettings(On.Room.orig_SlugcatGamemodeUniqueRoomSettings orig, Room self, RainWorldGame game)
    {
        self.waterFlux = null;

        // An AerieBlizzard room loses its danger when BlizzardBool is on. Failing that, for
        // example an AerieBlizzard room with BlizzardBool off, RainBool alone decides whether the
        // danger is set to None.
        if (self.roomSettings.DangerType == RoomRain.DangerType.AerieBlizzard && RemixMenu.BlizzardBool.Value)
        {
            self.roomSettings.DangerType = RoomRain.DangerType.None;
        }
        else if (RemixMenu.RainBool.Value)
        {
            self.roomSettings.DangerType = RoomRain.DangerType.None;
        }
        
        // Drips and wet terrain are cleared in every room, whatever the toggles, and before orig
        // so that the original settings code sees the cleared values.
        self.roomSettings.CeilingDrips = 0f;
        self.roomSettings.wetTerrain = false;

        orig(self, game);
        // Snow is cleared after orig, so it overrides whatever orig set; this depends only on
        // ModManager.MSC, not on SnowBool.
        if (ModManager.MSC)
        {
            self.snowObject = null;
            self.snow = false;
        }
    }

    private void Room_LoadFromDataString(On.Room.orig_LoadFromDataString orig, Room self, string[] lines)
    {
            // VersionFix rewrites lines by reference before any index is read, so every index
            // below refers to its output.
            RoomPreprocessor.VersionFix(ref lines);

            //If The Number Is -1, There Is No Water. Anything Else And You Will Have Water
            if ((lines[1].Split('|')[1] == "-1" || CheckLiquid(self)) && !RemixMenu.AllWater.Value)
                {
            // Reached when the room's water field is "-1" or the toggle for its liquid is on.
            // AllWater turned on skips this branch even for "-1" rooms.
            self.water = false;
            self.defaultWaterLevel = -1;
            self.floatWaterLevel = float.MinValue;
        }           

            else if (RemixMenu.AllWater.Value)
        {

            Debug.Log("ERNJWENJWEGNJWENLJRGNLWERGNLEWRGNLWEGRLNWEGR");
            // AllWater floods every room to the slider's row and always draws the water in front
            // of terrain. The float level is the y of the centre of that row's tile.
            self.water = true;
            self.defaultWaterLevel = RemixMenu.WaterLevelInt.Value;
            self.floatWaterLevel = self.MiddleOfTile(new IntVector2(0, self.defaultWaterLevel)).y;
            self.waterInFrontOfTerrain = true;
        }

            else
            {
            Debug.Log("NAHANNNAHANHNANANHNAHNAHNANHANHNAHNAH");
            //This makes the actual water work!
            self.water = true;
            //This makes water level work
            self.defaultWaterLevel = Convert.ToInt32(lines[1].Split('|')[1], CultureInfo.InvariantCulture);
            //This sets the height of the water
            self.floatWaterLevel = self.MiddleOfTile(new IntVector2(0, self.defaultWaterLevel)).y;
            //This does fancy stuff for water like having it be in front of things
            self.waterInFrontOfTerrain = Convert.ToInt32(lines[1].Split('|')[2], CultureInfo.InvariantCulture) == 1;
        }

            string[] size = lines[1].Split('|')[0].Split('*');
            self.Width = Convert.ToInt32(size[0], CultureInfo.InvariantCulture);
            self.Height = Convert.ToInt32(size[1], CultureInfo.InvariantCulture);
            string[] angle = lines[2].Split('|')[0].Split('*');
            self.lightAngle = new Vector2(Convert.ToSingle(angle[0], CultureInfo.InvariantCulture), Convert.ToSingle(angle[1], CultureInfo.InvariantCulture));
            string[] cameras = lines[3].Split('|');
            self.cameraPositions = new Vector2[cameras.Length];
            for (int i = 0; i < cameras.Length; i++)
            {
                // Each camera is "x,y", with y flipped into room space as -(800 - Height*20 + y).
                // With Height 40 this is -y; with Height 50 and y 100 it is 200 - 100 = 100.
                self.cameraPositions[i] = new Vector2(Convert.ToSingle(cameras[i].Split(',')[0], CultureInfo.InvariantCulture), -(800f - self.Height * 20f + Convert.ToSingle(cameras[i].Split(',')[1], CultureInfo.InvariantCulture)));
            }
            self.DefaultTile = null;
            // Items spawn only in a realized world with a game, on the room's first realization,
            // and in arenas only when the setup enables level items.
            if (self.world != null && self.game != null && self.abstractRoom.firstTimeRealized && (!self.game.IsArenaSession || self.game.GetArenaGameSession.GameTypeSetup.levelItems))
            {
                string[] items = lines[5].Split('|');
                // The last piece of the split is skipped, so a trailing '|' adds no empty entry.
                for (int i = 0; i < items.Length - 1; i++)
                {
                    // An entry is "type,x,y" with 1-based x and y counted from the top. With
                    // Height 40, "1,5,10" becomes tile (4, 30).
                    IntVector2 itemTile = new IntVector2(Convert.ToInt32(items[i].Split(',')[1], CultureInfo.InvariantCulture) - 1, self.Height - Convert.ToInt32(items[i].Split(',')[2], CultureInfo.InvariantCulture));
                    bool isSpear = Convert.ToInt32(items[i].Split(',')[0], CultureInfo.InvariantCulture) == 1;
                    bool spawn;
                    if (isSpear)
                    {
                        // A spear (type 1) spawns with 60% chance and any other type with 75%.
                        spawn = (UnityEngine.Random.value < 0.6f);
                    }
                    else
                    {
                        spawn = (UnityEngine.Random.value < 0.75f);
                    }
                    if (spawn)
                    {
                        EntityID newID = self.game.GetNewID(-self.abstractRoom.index);
                        int type = Convert.ToInt32(items[i].Split(',')[0], CultureInfo.InvariantCulture);
                        // Type 0 adds a rock and type 1 adds a spear. Any other type adds nothing,
                        // although an ID was already taken for it.
                        if (type != 0)
                        {
                            if (type == 1)
                            {
                                self.abstractRoom.AddEntity(new AbstractSpear(self.world, null, new WorldCoordinate(self.abstractRoom.index, itemTile.x, itemTile.y, -1), newID, false));
                            }
                        }
                        else
                        {
                            self.abstractRoom.AddEntity(new AbstractPhysicalObject(self.world, AbstractPhysicalObject.AbstractObjectType.Rock, null, new WorldCoordinate(self.abstractRoom.index, itemTile.x, itemTile.y, -1), newID));
                        }
                    }
                }
            }
            // Each tile's water value is 1 below the water row, 2 on it and 0 above it. With level
            // 30, y 10 gives 1, y 30 gives 2 and y 31 gives 0; with level -1 every tile gets 0.
            self.Tiles = new Room.Tile[self.Width, self.Height];
            for (int x = 0; x < self.Width; x++)
            {
                for (int y = 0; y < self.Height; y++)
                {
                    self.Tiles[x, y] = new Room.Tile(x, y, 0, false, false, false, 0, ((y <= self.defaultWaterLevel) ? 1 : 0) + ((y == self.defaultWaterLevel) ? 1 : 0));
                }
            }
            List<IntVector2> hiveTiles = new List<IntVector2>();
            List<IntVector2> garbageHoles = new List<IntVector2>();
            List<int> hiveGroups = new List<int>();
            int highestHiveGroup = -1;
            List<IntVector2> waterFallTiles = new List<IntVector2>();
            // The tile cursor starts at the top of column 0.
            IntVector2 tile = new IntVector2(0, self.Height - 1);
            List<IntVector2> wormGrassTiles = new List<IntVector2>();
            string[] cells = lines[11].Split('|');
            // Field 0 of each cell is the terrain type, and the remaining fields are flags; the
            // last piece after the final '|' is skipped.
            for (int i = 0; i < cells.Length - 1; i++)
            {
                string[] cell = cells[i].Split(',');
                self.Tiles[tile.x, tile.y].Terrain = (Room.Tile.TerrainType)int.Parse(cell[0], NumberStyles.Any, CultureInfo.InvariantCulture);
                for (int j = 1; j < cell.Length; j++)
                {
                    string s = cell[j];
                    if (s != null)
                    {
                        // Each case matches a precomputed hash and then compares the exact string,
                        // so a hash collision cannot pick the wrong branch.
                        switch (ComputeStringHash(s))
                        {
                            case 468396612u:
                                if (s == "10")
                                {
                                    garbageHoles.Add(tile);
                                }
                                break;
                            case 485174231u:
                                if (s == "11")
                                {
                                    wormGrassTiles.Add(tile);
                                }
                                break;
                            case 501951850u:
                                if (s == "12")
                                {
                                    self.Tiles[tile.x, tile.y].shortCut = 5;
                                }
                                break;
                            case 806133968u:
                                if (s == "5")
                                {
                                    self.Tiles[tile.x, tile.y].shortCut = 3;
                                }
                                break;
                            case 822911587u:
                                if (s == "4")
                                {
                                    self.Tiles[tile.x, tile.y].shortCut = 2;
                                }
                                break;
                            case 839689206u:
                                if (s == "7")
                                {
                                    // AddHiveTile records the tile and its group, which is used to
                                    // build self.hives after the loop.
                                    Room.AddHiveTile(ref hiveTiles, ref hiveGroups, ref highestHiveGroup, tile);
                                    self.Tiles[tile.x, tile.y].hive = true;
                                }
                                break;
                            case 856466825u:
                                if (s == "6")
                                {
                                    self.Tiles[tile.x, tile.y].wallbehind = true;
                                }
                                break;
                            case 873244444u:
                                if (s == "1")
                                {
                                    self.Tiles[tile.x, tile.y].verticalBeam = true;
                                }
                                break;
                            case 906799682u:
                                if (s == "3")
                                {
                                    // Flag "3" sets shortcut 1 only if the tile has no shortcut
                                    // yet, so a higher shortcut set earlier in the same cell is
                                    // kept. Flags 4, 5, 9 and 12 always overwrite.
                                    if (self.Tiles[tile.x, tile.y].shortCut < 1)
                                    {
                                        self.Tiles[tile.x, tile.y].shortCut = 1;
                                    }
                                }
                                break;
                            case 923577301u:
                                if (s == "2")
                                {
                                    self.Tiles[tile.x, tile.y].horizontalBeam = true;
                                }
                                break;
                            case 1007465396u:
                                if (s == "9")
                                {
                                    self.Tiles[tile.x, tile.y].shortCut = 4;
                                }
                                break;
                            case 1024243015u:
                                if (s == "8")
                                {
                                    waterFallTiles.Add(tile);
                                }
                                break;
                        }
                    }
                }
                // Cells fill the grid column by column from the top down. With Height 3 the order
                // is (0,2), (0,1), (0,0), (1,2) and so on.
                tile.y--;
                if (tile.y < 0)
                {
                    tile.x++;
                    tile.y = self.Height - 1;
                }
            }
            // garbageHoles is assigned only when the room has any.
            if (garbageHoles.Count > 0)
            {
                self.garbageHoles = garbageHoles.ToArray();
            }
            if (highestHiveGroup > -1)
            {
                // AddHiveTile gives each tile a group index, and highestHiveGroup is the highest one,
                // so there are highestHiveGroup + 1 groups. Each group is counted first and then
                // filled, which keeps the arrays exact.
                self.hives = new IntVector2[highestHiveGroup + 1][];
                for (int group = 0; group <= highestHiveGroup; group++)
                {
                    int count = 0;
                    for (int i = 0; i < hiveGroups.Count; i++)
                    {
                        if (hiveGroups[i] == group)
                        {
                            count++;
                        }
                    }
                    self.hives[group] = new IntVector2[count];
                    int filled = 0;
                    for (int i = 0; i < hiveGroups.Count; i++)
                    {
                        if (hiveGroups[i] == group)
                        {
                            self.hives[group][filled] = hiveTiles[i];
                            filled++;
                        }
                    }
                }
            }
            else
            {
                // With no hive tiles the room still gets an empty array rather than none.
                self.hives = new IntVector2[0][];
            }
            List<WaterFall> waterFalls = new List<WaterFall>();
            // Each pass removes the tiles of one waterfall, so the loop ends when every marked
            // tile belongs to one.
            while (waterFallTiles.Count > 0)
            {
                // This looks for a tile with no waterfall tile to its left or above it, that is,
                // the top-left corner of a run; if none qualifies, the last tile checked is used.
                IntVector2 corner = waterFallTiles[0];
                for (int i = 0; i < waterFallTiles.Count; i++)
                {
                    corner = waterFallTiles[i];
                    if (!waterFallTiles.Contains(corner + new IntVector2(-1, 0)) && !waterFallTiles.Contains(corner + new IntVector2(0, 1)))
                    {
                        break;
                    }
                }
                // A run whose corner has a waterfall tile below it is full strength (1); otherwise
                // it is half strength (0.5).
                bool fullStrength = waterFallTiles.Contains(corner + new IntVector2(0, -1));
                int width = 0;
                // The run grows to the right while each tile is marked and its below-tile state
                // matches the corner's. For tiles (2,5), (3,5), (2,4) and (3,4), the corner (2,5)
                // gives one full-strength waterfall of width 2 that removes all four tiles.
                for (int x = corner.x; x < self.TileWidth && waterFallTiles.Contains(new IntVector2(x, corner.y)) && waterFallTiles.Contains(new IntVector2(x, corner.y - 1)) == fullStrength; x++)
                {
                    width++;
                    waterFallTiles.Remove(new IntVector2(x, corner.y));
                    if (fullStrength)
                    {
                        waterFallTiles.Remove(new IntVector2(x, corner.y - 1));
                    }
                }
                waterFalls.Add(new WaterFall(self, corner, fullStrength ? 1f : 0.5f, width));
            }


            //Waterfalls are only added when their removal is turned off
            if (!RemixMenu.WaterFallBool.Value)
        {
            self.waterFalls = waterFalls.ToArray();
            for (int i = 0; i < self.waterFalls.Length; i++)
            {
                self.AddObject(self.waterFalls[i]);
            }
        }
         
            // All worm grass tiles go to a single WormGrass object.
            if (wormGrassTiles.Count > 0)
            {
                self.AddObject(new WormGrass(self, wormGrassTiles));
            }

            // Called last, after the tiles, water and objects are set.
            self.Loaded();

    }

    /// <summary>
    /// Holds the plugin's settings and draws them on a single Remix tab. The toggles named "Remove
    /// …" mean removal when true.
    /// </summary>
    public class OptionsMenu : OptionInterface
    {

        public readonly Configurable<int> WaterLevelInt;
        public readonly Configurable<bool> WaterBool;
        public readonly Configurable<bool> AcidBool;
        public readonly Configurable<bool> VoidBool;
        public readonly Configurable<bool> RainBool;
        public readonly Configurable<bool> WaterFallBool;

        public readonly Configurable<bool> SnowBool;
        public readonly Configurable<bool> BlizzardBool;
        public readonly Configurable<bool> AllWater;
        /// <summary>
        /// Layout in pixels: rows start at y 560 and step down 40, each label sits 35 right of its
        /// checkbox, and labels are raised by tpad/2 = 3.
        /// </summary>
        private readonly float yoff = 560f;
        private readonly float xoff = 30f;
        private readonly float ypad = 40f;
        private readonly float xpad = 35f;
        private readonly float tpad = 6f;

        public OptionsMenu(Beached plugin)
        {
            // Each key names a saved setting. Every removal toggle defaults to true, so a fresh
            // install removes all of them.
            WaterBool = config.Bind("Beached_Water_Bool", true);
            AcidBool = config.Bind("Beached_Acid_Bool", true);
            VoidBool = config.Bind("Beached_Void_Bool", true);
            RainBool = config.Bind("Beached_Rain_Bool", true);
            WaterFallBool = config.Bind("Beached_WaterFall_Bool", true);


            SnowBool = config.Bind("Beached_Snow_Bool", true);
            BlizzardBool = config.Bind("Beached_Blizzard_Bool", true);

            // Defaults to off, so new installs keep the removal toggles until a player floods the
            // rooms.
            AllWater = config.Bind("Beached_All_Water_Bool", false);
            // The constant water row used by AllWater, given in tiles.
            WaterLevelInt = config.Bind("Water_Level_int", 30);

        }

        public override void Initialize()
        {
            OpTab tab = new OpTab(this, "Beached");

            // The single tab must be placed in Tabs before items are added to it.
            Tabs = new[]
            {
                tab
            };

            var container = new OpContainer(new Vector2(0f, 0f));
            tab.AddItems(container);

            // Row n sits at y = 560 - 40n; for example, the Remove Water checkbox is at y 440 and
            // its label at 443. The FUN column starts at x 30 + 5*35 = 205. The water-level slider
            // is vertical, 100 long, placed at row 6 and capped at 300.
            UIelement[] UIArrayElements = new UIelement[]
            {
                //Title 
                new OpLabel(xoff, yoff, "Beached Settings", true),

                // Liquids
                new OpLabel(xoff, yoff - (ypad * 2), "LIQUID", false),

                new OpCheckBox(WaterBool, xoff , yoff - (ypad *3)) { description = "Toggles Water" },
                new OpLabel(xoff + xpad , yoff - (ypad * 3) + tpad/2, "Remove Water", false),

                new OpCheckBox(AcidBool, xoff , yoff - (ypad *4)) { description = "Toggles Acid" },
                new OpLabel(xoff + xpad , yoff - (ypad * 4) + tpad/2, "Remove Acid", false),

                new OpCheckBox(VoidBool, xoff , yoff - (ypad *5)) { description = "Toggles Void Fluid" },
                new OpLabel(xoff + xpad , yoff - (ypad * 5) + tpad/2, "Remove Void Fluid", false),

                new OpCheckBox(RainBool, xoff , yoff - (ypad *6)) { description = "Toggles Rain" },
                new OpLabel(xoff + xpad , yoff - (ypad * 6) + tpad/2, "Remove Rain", false),

                new OpCheckBox(WaterFallBool, xoff , yoff - (ypad *7)) { description = "Toggles Waterfalls"},
                new OpLabel(xoff + xpad , yoff - (ypad * 7) + tpad/2, "Remove Waterfalls", false),

                //MSC
                new OpLabel(xoff, yoff - (ypad * 8), "SNOW", false),

                new OpCheckBox(SnowBool, xoff , yoff - (ypad *9)) { description = "Toggles Snow" },
                new OpLabel(xoff + xpad , yoff - (ypad * 9) + tpad/2, "Remove Snow", false),

                new OpCheckBox(BlizzardBool, xoff , yoff - (ypad *10)) { description = "Toggles Blizzards (And Coldness)" },
                new OpLabel(xoff + xpad , yoff - (ypad * 10) + tpad/2, "Remove Blizzards (Affects Coldness!)", false),


                //FUN
                new OpLabel(xoff + xpad * 5, yoff - (ypad * 2), "FUN", false),

                new OpCheckBox(AllWater, xoff + xpad * 5, yoff - (ypad *3)) { description = "Fill All Rooms With Water" },
                new OpLabel(xoff + xpad * 6 , yoff - (ypad * 3) + tpad/2, "Fill Rooms With Water", false),

                new OpSlider(WaterLevelInt, new Vector2(xoff + xpad * 5, yoff - (ypad *6)), 100, true){max = 300, description = "Hold To Drag Up And Down"},
                new OpLabel(xoff + xpad * 7, yoff - (ypad * 5) + tpad/2, "Set Constant Water Level", false),
            };


            tab.AddItems(UIArrayElements);
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
