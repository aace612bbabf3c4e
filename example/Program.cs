// The start: does the host's part for Beached (creates it, fires mods init, opens its options,
// loads one room file) and prints what came out.
using System;
using System.IO;
using System.Linq;
using Menu.Remix;
using Menu.Remix.MixedUI;
using MoreSlugcats;
using RWCustom;
using Plugin = Beached.Beached;

// With no room file this prints usage and exits with 2; an unknown setting below exits with 1, and
// a full run exits with 0.
if (args.Length < 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- ROOMFILE [Name=value ...]");
    return 2;
}

Plugin plugin = new Plugin();
plugin.SendMessage("OnEnable");
RainWorld rainWorld = new RainWorld();
rainWorld.OnModsInit();
// The second call repeats mods init. The tests expect a repeat to keep the same registered menu,
// so the output should not change.
rainWorld.OnModsInit();

// In the Remix stub an unregistered ID throws KeyNotFoundException, and the cast throws if the
// plug-in registered another OptionInterface type.
Plugin.OptionsMenu menu = (Plugin.OptionsMenu)MachineConnector.GetRegisteredOI("CyleRa.Beached");
// Tabs stays null until Initialize fills it, so the loop below needs this call first.
menu.Initialize();
foreach (OpTab tab in menu.Tabs)
{
    Console.WriteLine("tab " + tab.name);
    foreach (UIelement element in tab.items)
    {
        // Labels show their text, checkboxes their key, and sliders their key and max. Any other
        // element, such as a container, shows nothing.
        string text = element is OpLabel label ? label.text : element is OpCheckBox box ? box.cfg.key : element is OpSlider slider ? slider.cfg.key + " max " + slider.max : "";
        Console.WriteLine("  " + element.GetType().Name + " " + element.pos + " " + text + (element.description == "" ? "" : " - " + element.description));
    }
}

RainWorldGame game = new RainWorldGame();
// firstTimeRealized lets the load place the file's items, and index 1 becomes the room number in
// their positions.
Room room = new Room(game, new World(), new AbstractRoom(1) { firstTimeRealized = true });
// Settings that the host reads from the room's own settings before the plug-in's hook runs.
room.roomSettings.CeilingDrips = 1f;
room.roomSettings.wetTerrain = true;
room.snow = true;
// Each further argument is Name=value, split at the first '=' only. A name is tried first as a
// public Configurable<bool> or Configurable<int> field of the menu, then as a room effect type,
// then as DangerType, then as MSC. For example, VoidSea=0.5 adds a VoidSea effect of 0.5. A name
// with no '=' gets an empty value, which bool.Parse and int.Parse reject.
for (int i = 1; i < args.Length; i++)
{
    string[] pair = args[i].Split('=', 2);
    string value = pair.Length > 1 ? pair[1] : "";
    // GetField finds public fields only. A missing name gives null, and a field of any other type
    // also falls through to the checks below.
    object setting = typeof(Plugin.OptionsMenu).GetField(pair[0])?.GetValue(menu);
    if (setting is Configurable<bool> toggle)
    {
        toggle.Value = bool.Parse(value);
    }
    else if (setting is Configurable<int> number)
    {
        number.Value = int.Parse(value);
    }
    else if (Enum.IsDefined(typeof(RoomSettings.RoomEffect.Type), pair[0]))
    {
        room.roomSettings.effects.Add(new RoomSettings.RoomEffect(Enum.Parse<RoomSettings.RoomEffect.Type>(pair[0]), float.Parse(value)));
    }
    else if (pair[0] == "DangerType")
    {
        room.roomSettings.DangerType = Enum.Parse<RoomRain.DangerType>(value);
    }
    else if (pair[0] == "MSC")
    {
        ModManager.MSC = bool.Parse(value);
    }
    else
    {
        Console.Error.WriteLine("unknown setting: " + pair[0]);
        return 1;
    }
}

// Loading comes after the settings because the plug-in's load hook reads the toggles and room
// effects while it runs.
room.LoadFromDataString(File.ReadAllLines(args[0]));
Console.WriteLine("size " + room.Width + "x" + room.Height + ", light angle " + room.lightAngle + ", cameras " + string.Join(" ", room.cameraPositions));
Console.WriteLine("water " + (room.water ? "on" : "off") + ", level " + room.defaultWaterLevel + ", float level " + room.floatWaterLevel + ", in front of terrain " + room.waterInFrontOfTerrain);
// # solid, ~ water, . air, s shortcut, h hive, | beam.
for (int y = room.Height - 1; y >= 0; y--)
{
    string row = "  ";
    for (int x = 0; x < room.Width; x++)
    {
        Room.Tile tile = room.Tiles[x, y];
        // The checks go in order, so solid hides everything else and a beam hides water: a beam
        // under water prints '|'.
        row += tile.Terrain == Room.Tile.TerrainType.Solid ? '#' : tile.shortCut > 0 ? 's' : tile.hive ? 'h' : tile.verticalBeam || tile.horizontalBeam ? '|' : tile.waterInt > 0 ? '~' : '.';
    }
    Console.WriteLine(row);
}
Console.WriteLine("garbage holes " + (room.garbageHoles == null ? "none" : string.Join(" ", room.garbageHoles)));
Console.WriteLine("hive groups " + string.Join(" ", room.hives.Select(group => "[" + string.Join(" ", group) + "]")));
// Null waterfalls print as removed, since the tests show the plug-in's hook leaves them null while
// its waterfall toggle is on.
Console.WriteLine("waterfalls " + (room.waterFalls == null ? "removed" : string.Join(" ", room.waterFalls.Select(fall => fall.topLeft + " flow " + fall.flow + " width " + fall.width))));
Console.WriteLine("worm grass " + string.Join(" ", room.objects.OfType<WormGrass>().SelectMany(grass => grass.tiles)));
Console.WriteLine("entities " + string.Join(" ", room.abstractRoom.entities.Select(entity => entity.type + " " + new IntVector2(entity.pos.x, entity.pos.y))));
Console.WriteLine("objects " + string.Join(" ", room.objects.Select(obj => obj.GetType().Name)));

room.SlugcatGamemodeUniqueRoomSettings(game);
// This prints the drips, wet terrain and snow that were set before the load, showing what the hook
// cleared.
Console.WriteLine("danger " + room.roomSettings.DangerType + ", ceiling drips " + room.roomSettings.CeilingDrips + ", wet terrain " + room.roomSettings.wetTerrain + ", snow " + room.snow);

SnowSource snow = new SnowSource();
LocalBlizzard blizzard = new LocalBlizzard();
// Both objects go through the AddObject hook chain, and Contains then shows which ones it kept.
room.AddObject(snow);
room.AddObject(blizzard);
Console.WriteLine("snow source kept " + room.objects.Contains(snow) + ", blizzard kept " + room.objects.Contains(blizzard));
return 0;
