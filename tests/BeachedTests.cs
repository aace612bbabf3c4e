/*
 * Tests the Beached plug-in against the stubbed host. A static field creates and enables the
 * plug-in and fires mods init once for the whole class, and the constructor puts in a fresh
 * options menu and clears MSC, so each test starts from the defaults. RoomLines turns rows of
 * cells into the lines of a room file. Each test either loads such a file or adds objects through
 * the hooked Room methods, then checks what the plug-in's hooks left behind.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Menu.Remix;
using Menu.Remix.MixedUI;
using MoreSlugcats;
using RWCustom;
using Xunit;

// The plug-in's settings are static, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Beached.Tests;

public class BeachedTests
{
    // Joined once, as the host does: BepInEx creates the plug-in, Unity enables it, the game fires
    // OnModsInit.
    private static readonly Beached Plugin = Start();

    private static Beached Start()
    {
        Beached plugin = new Beached();
        plugin.SendMessage("OnEnable");
        new RainWorld().OnModsInit();
        return plugin;
    }

    public BeachedTests()
    {
        // Each test starts from the default settings.
        Beached.RemixMenu = new Beached.OptionsMenu(Plugin);
        // Another test turns MSC on, and xUnit builds a new instance for each test, so this reset
        // runs before every one.
        ModManager.MSC = false;
    }

    private static Room NewRoom()
    {
        // Index 3 shows up as the room number in the placed items' positions, and
        // firstTimeRealized lets items be placed.
        return new Room(new RainWorldGame(), new World(), new AbstractRoom(3) { firstTimeRealized = true });
    }

    private static Room Load(string[] lines)
    {
        Room room = NewRoom();
        room.LoadFromDataString(lines);
        return room;
    }

    // A room file: water is "level|in front", and each row, from the top, holds its cells (terrain
    // and tokens) apart by spaces. The file lists the cells column by column from the top row.
    private static string[] RoomLines(string water, string items, params string[] rowsFromTop)
    {
        string[][] rows = rowsFromTop.Select(row => row.Split(' ')).ToArray();
        string tiles = "";
        for (int x = 0; x < rows[0].Length; x++)
        {
            for (int r = 0; r < rows.Length; r++)
            {
                tiles += rows[r][x] + "|";
            }
        }
        return new[] { "test", rows[0].Length + "*" + rows.Length + "|" + water, "-40*-20", "100,100|300,50.5", "", items, "", "", "", "", "", tiles };
    }

    private static string[] PlainRoom(string water)
    {
        return RoomLines(water, "", "0 0", "0 0", "0 0", "1 1");
    }

    [Fact]
    public void ModsInitRegistersTheOptionsAndHooksRoomsOnce()
    {
        OptionInterface registered = MachineConnector.GetRegisteredOI("CyleRa.Beached");
        Assert.IsType<Beached.OptionsMenu>(registered);
        // Width 2 can come only from the plug-in's load hook, because the stub host's own load
        // body reads nothing.
        Assert.Equal(2, Load(PlainRoom("-1|0")).Width);

        Beached.OptionsMenu menu = Beached.RemixMenu;
        // A second init must keep both the menu object and its registration.
        new RainWorld().OnModsInit();
        Assert.Same(menu, Beached.RemixMenu);
        Assert.Same(registered, MachineConnector.GetRegisteredOI("CyleRa.Beached"));
    }

    [Fact]
    public void OptionsHaveTheirDefaultsAndOneTab()
    {
        Beached.OptionsMenu menu = Beached.RemixMenu;
        Configurable<bool>[] toggles = { menu.WaterBool, menu.AcidBool, menu.VoidBool, menu.RainBool, menu.WaterFallBool, menu.SnowBool, menu.BlizzardBool, menu.AllWater };
        // The first seven toggles default to on and AllWater to off. The array's order is also the
        // order of the checkboxes on the tab.
        Assert.All(toggles.Take(7), toggle => Assert.True(toggle.Value));
        Assert.False(menu.AllWater.Value);
        Assert.Equal(30, menu.WaterLevelInt.Value);

        menu.Initialize();
        OpTab tab = Assert.Single(menu.Tabs);
        Assert.Equal("Beached", tab.name);
        Assert.Equal(toggles, tab.items.OfType<OpCheckBox>().Select(box => box.cfg));
        OpSlider slider = Assert.Single(tab.items.OfType<OpSlider>());
        Assert.Same(menu.WaterLevelInt, slider.cfg);
        Assert.Equal(300, slider.max);
    }

    [Fact]
    public void CheckLiquidPicksAcidThenVoidThenWater()
    {
        Beached.RemixMenu.WaterBool.Value = false;
        Beached.RemixMenu.AcidBool.Value = false;
        Room room = NewRoom();
        Assert.False(Beached.CheckLiquid(room));
        room.roomSettings.effects.Add(new RoomSettings.RoomEffect(RoomSettings.RoomEffect.Type.VoidSea, 1f));
        Assert.True(Beached.CheckLiquid(room));
        room.roomSettings.effects.Add(new RoomSettings.RoomEffect(RoomSettings.RoomEffect.Type.LethalWater, 1f));
        Assert.False(Beached.CheckLiquid(room));
    }

    [Fact]
    public void LiquidIsRemovedOnlyWhileItsToggleIsOn()
    {
        // By default the water toggle is on, so the file's level 2 is dropped, leaving level -1
        // and float level float.MinValue.
        Room removed = Load(PlainRoom("2|1"));
        Assert.False(removed.water);
        Assert.Equal(-1, removed.defaultWaterLevel);
        Assert.Equal(float.MinValue, removed.floatWaterLevel);

        Beached.RemixMenu.WaterBool.Value = false;
        // Water that is kept reads level 2 and float level 2 * 20 + 10 = 50, the middle of that
        // tile row.
        Room kept = Load(PlainRoom("2|1"));
        Assert.True(kept.water);
        Assert.Equal(2, kept.defaultWaterLevel);
        Assert.Equal(50f, kept.floatWaterLevel);
        Assert.True(kept.waterInFrontOfTerrain);

        // A file level of -1 means no water even with the toggle off, and no tile gets water.
        Room none = Load(PlainRoom("-1|0"));
        Assert.False(none.water);
        Assert.All(none.Tiles.Cast<Room.Tile>(), tile => Assert.Equal(0, tile.waterInt));
    }

    [Fact]
    public void AllWaterFloodsAtTheSlidersRow()
    {
        Beached.RemixMenu.AllWater.Value = true;
        // Slider row 1 overrides the file's -1, giving float level 1 * 20 + 10 = 30, and the tiles
        // on that row get waterInt 2.
        Beached.RemixMenu.WaterLevelInt.Value = 1;
        Room room = Load(PlainRoom("-1|0"));
        Assert.True(room.water);
        Assert.Equal(1, room.defaultWaterLevel);
        Assert.Equal(30f, room.floatWaterLevel);
        Assert.True(room.waterInFrontOfTerrain);
        Assert.Equal(2, room.Tiles[0, 1].waterInt);
    }

    [Fact]
    public void LayoutIsReadFromTheFile()
    {
        // Both toggles are off, so the file's water and waterfalls stay in place for the checks
        // below.
        Beached.RemixMenu.WaterBool.Value = false;
        Beached.RemixMenu.WaterFallBool.Value = false;
        string[] lines = RoomLines("1|1", "",
            "0,7 0,7 1 0,8 0,8",
            "0,7 0,1 0,7 0,8 0,8",
            "0,8 0,2,6 0,10 0,11 0",
            "1,4,3 1,3 1,5 1,9 1,12");
        // A decimal camera value is read the same under a culture with a decimal comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Room room = Load(lines);
        // The culture is put back right after loading, so the asserts run under the old one.
        CultureInfo.CurrentCulture = culture;

        Assert.Equal(5, room.Width);
        Assert.Equal(4, room.Height);
        Assert.Equal((-40f, -20f), (room.lightAngle.x, room.lightAngle.y));
        Assert.Equal(new[] { (100f, -820f), (300f, -770.5f) }, room.cameraPositions.Select(camera => (camera.x, camera.y)));

        Room.Tile[,] tiles = room.Tiles;
        Assert.Equal(Room.Tile.TerrainType.Solid, tiles[0, 0].Terrain);
        Assert.Equal(Room.Tile.TerrainType.Air, tiles[0, 3].Terrain);
        Assert.True(tiles[1, 2].verticalBeam);
        Assert.True(tiles[1, 1].horizontalBeam);
        Assert.True(tiles[1, 1].wallbehind);
        Assert.True(tiles[0, 3].hive);
        // A plain shortcut mark (3) after a shortcut type (4) keeps the type.
        Assert.Equal(new[] { 2, 1, 3, 4, 5 }, Enumerable.Range(0, 5).Select(x => tiles[x, 0].shortCut));
        // With the file's water level at 1, column 0 reads 1 below the level row, 2 on it and 0
        // above it.
        Assert.Equal(new[] { 1, 2, 0, 0 }, Enumerable.Range(0, 4).Select(y => tiles[0, y].waterInt));

        Assert.Equal(new[] { new IntVector2(2, 1) }, room.garbageHoles);
        // Hive tiles join the group of a touching hive tile, so the three adjacent tiles form one
        // group and (2, 2) forms another.
        Assert.Equal(new[] { new[] { new IntVector2(0, 3), new IntVector2(0, 2), new IntVector2(1, 3) }, new[] { new IntVector2(2, 2) } }, room.hives);
        Assert.Equal(new[] { new IntVector2(3, 1) }, Assert.Single(room.objects.OfType<WormGrass>()).tiles);
        Assert.Equal(new[] { (new IntVector2(0, 1), 0.5f, 1), (new IntVector2(3, 3), 1f, 2) }, room.waterFalls.Select(fall => (fall.topLeft, fall.flow, fall.width)));
        // The same waterfalls are also added to the room's objects.
        Assert.Equal(room.waterFalls, room.objects.OfType<WaterFall>());

        Beached.RemixMenu.WaterFallBool.Value = true;
        room = Load(lines);
        Assert.Null(room.waterFalls);
        Assert.Empty(room.objects.OfType<WaterFall>());
    }

    [Fact]
    public void ItemsArePlacedOnlyOnAFirstRealization()
    {
        // Type 2 makes no object; the file counts tiles from 1 and rows from the top.
        string[] lines = RoomLines("-1|0", string.Concat(Enumerable.Repeat("0,2,1|1,3,2|2,1,1|", 30)), "0 0 0", "0 0 0", "1 1 1");
        IEnumerable<string> Placed(bool firstTimeRealized, ArenaGameSession arena)
        {
            Room room = new Room(new RainWorldGame { GetArenaGameSession = arena }, new World(), new AbstractRoom(3) { firstTimeRealized = firstTimeRealized });
            room.LoadFromDataString(lines);
            return room.abstractRoom.entities.Select(item => item.GetType().Name + " " + item.type + " " + item.pos.room + ":" + item.pos.x + "," + item.pos.y).Distinct().OrderBy(item => item);
        }

        string[] both = { "AbstractPhysicalObject Rock 3:1,2", "AbstractSpear Spear 3:2,1" };
        // Items appear only on a first realization, and in an arena only when its setup has level
        // items on.
        Assert.Equal(both, Placed(true, null));
        Assert.Empty(Placed(false, null));
        Assert.Empty(Placed(true, new ArenaGameSession()));
        Assert.Equal(both, Placed(true, new ArenaGameSession { GameTypeSetup = { levelItems = true } }));
    }

    [Fact]
    public void SnowAndBlizzardsAreDroppedWhileTheirTogglesAreOn()
    {
        SnowSource snow = new SnowSource();
        LocalBlizzard blizzard = new LocalBlizzard();
        // The same two objects go into each fresh room, so the results depend on the toggles
        // alone.
        UpdatableAndDeletable[] Kept(bool snowOn, bool blizzardOn)
        {
            Beached.RemixMenu.SnowBool.Value = snowOn;
            Beached.RemixMenu.BlizzardBool.Value = blizzardOn;
            Room room = NewRoom();
            room.AddObject(snow);
            room.AddObject(blizzard);
            return room.objects.ToArray();
        }

        Assert.Empty(Kept(true, true));
        Assert.Equal(new UpdatableAndDeletable[] { snow }, Kept(false, true));
        Assert.Equal(new UpdatableAndDeletable[] { blizzard }, Kept(true, false));

        // A room without a game keeps nothing that is added, whatever the object.
        Room gameless = new Room(null, new World(), new AbstractRoom(3));
        gameless.AddObject(new UpdatableAndDeletable());
        Assert.Empty(gameless.objects);
    }

    [Fact]
    public void UniqueRoomSettingsClearDangerPerToggle()
    {
        RoomRain.DangerType Danger(RoomRain.DangerType danger, bool rain, bool blizzard)
        {
            Beached.RemixMenu.RainBool.Value = rain;
            Beached.RemixMenu.BlizzardBool.Value = blizzard;
            Room room = NewRoom();
            room.roomSettings.DangerType = danger;
            room.SlugcatGamemodeUniqueRoomSettings(room.game);
            return room.roomSettings.DangerType;
        }

        // Rain clears with the rain toggle on, AerieBlizzard clears with either toggle on, and
        // with both toggles off it stays.
        Assert.Equal(RoomRain.DangerType.None, Danger(RoomRain.DangerType.Rain, true, false));
        Assert.Equal(RoomRain.DangerType.Rain, Danger(RoomRain.DangerType.Rain, false, true));
        Assert.Equal(RoomRain.DangerType.None, Danger(RoomRain.DangerType.AerieBlizzard, false, true));
        Assert.Equal(RoomRain.DangerType.None, Danger(RoomRain.DangerType.AerieBlizzard, true, false));
        Assert.Equal(RoomRain.DangerType.AerieBlizzard, Danger(RoomRain.DangerType.AerieBlizzard, false, false));
    }

    [Fact]
    public void UniqueRoomSettingsAlwaysDryTheRoomAndClearSnowOnlyUnderMsc()
    {
        Room room = NewRoom();
        room.roomSettings.CeilingDrips = 1f;
        room.roomSettings.wetTerrain = true;
        room.waterFlux = new object();
        room.snow = true;
        room.snowObject = new SnowSource();
        // Without MSC the drips, wet terrain and water flux are cleared, but snow and its object
        // stay; once MSC is on, the snow goes too.
        room.SlugcatGamemodeUniqueRoomSettings(room.game);
        Assert.Equal(0f, room.roomSettings.CeilingDrips);
        Assert.False(room.roomSettings.wetTerrain);
        Assert.Null(room.waterFlux);
        Assert.True(room.snow);
        Assert.NotNull(room.snowObject);

        ModManager.MSC = true;
        room.SlugcatGamemodeUniqueRoomSettings(room.game);
        Assert.False(room.snow);
        Assert.Null(room.snowObject);
    }
}
