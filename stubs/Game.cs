// Stand-in for the game's own classes that Beached reads and writes: the game is not rebuilt, these
// hold its fields and keep what the plug-in hands them, so the plug-in's room loading can run.
using System;
using System.Collections.Generic;
using RWCustom;
using UnityEngine;

public class RainWorld
{
    public void OnModsInit()
    {
        On.RainWorld.OnModsInitChain(this);
    }
}

public class RainWorldGame
{
    public ArenaGameSession GetArenaGameSession;

    public bool IsArenaSession
    {
        get { return GetArenaGameSession != null; }
    }

    // Nothing here reads an entity's ID.
    public EntityID GetNewID(int spawner)
    {
        return new EntityID(spawner, 0);
    }
}

public class ArenaGameSession
{
    public GameTypeSetup GameTypeSetup = new GameTypeSetup();
}

public class GameTypeSetup
{
    public bool levelItems;
}

public class World
{
}

public class AbstractRoom
{
    public int index;
    public bool firstTimeRealized;
    public List<AbstractPhysicalObject> entities = new List<AbstractPhysicalObject>();

    public AbstractRoom(int index)
    {
        this.index = index;
    }

    public void AddEntity(AbstractPhysicalObject ent)
    {
        entities.Add(ent);
    }
}

public static class ModManager
{
    public static bool MSC;
}

public class UpdatableAndDeletable
{
}

public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public RoomSettings roomSettings = new RoomSettings();
    public List<UpdatableAndDeletable> objects = new List<UpdatableAndDeletable>();
    public int Width;
    public int Height;
    public Vector2 lightAngle;
    public Vector2[] cameraPositions;
    public Tile DefaultTile;
    public Tile[,] Tiles;
    public bool water;
    public int defaultWaterLevel;
    public float floatWaterLevel;
    public bool waterInFrontOfTerrain;
    public object waterFlux;
    public IntVector2[] garbageHoles;
    public IntVector2[][] hives;
    public WaterFall[] waterFalls;
    public object snowObject;
    public bool snow;

    public Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
    {
        this.game = game;
        this.world = world;
        this.abstractRoom = abstractRoom;
    }

    public int TileWidth
    {
        get { return Width; }
    }

    // 20 px a tile.
    public Vector2 MiddleOfTile(IntVector2 pos)
    {
        return new Vector2(pos.x * 20f + 10f, pos.y * 20f + 10f);
    }

    public void LoadFromDataString(string[] lines)
    {
        On.Room.LoadFromDataStringChain(this, lines);
    }

    public void SlugcatGamemodeUniqueRoomSettings(RainWorldGame game)
    {
        On.Room.SlugcatGamemodeUniqueRoomSettingsChain(this, game);
    }

    public void AddObject(UpdatableAndDeletable obj)
    {
        On.Room.AddObjectChain(this, obj);
    }

    /// <summary>
    /// Empty in this stub; the game's Room.Loaded sets up the realized room once its data has been
    /// read.
    /// </summary>
    public void Loaded()
    {
    }

    // Gives the tile a group: that of the first listed tile next to it, else a new one, and keeps
    // highestGroup at the highest group index.
    public static void AddHiveTile(ref List<IntVector2> hiveTiles, ref List<int> hiveGroups, ref int highestGroup, IntVector2 tile)
    {
        int group = -1;
        for (int i = 0; i < hiveTiles.Count && group < 0; i++)
        {
            if (Math.Abs(hiveTiles[i].x - tile.x) + Math.Abs(hiveTiles[i].y - tile.y) == 1)
            {
                group = hiveGroups[i];
            }
        }
        if (group < 0)
        {
            highestGroup++;
            group = highestGroup;
        }
        hiveTiles.Add(tile);
        hiveGroups.Add(group);
    }

    public class Tile
    {
        public enum TerrainType
        {
            Air,
            Solid
        }

        public TerrainType Terrain;
        public bool verticalBeam;
        public bool horizontalBeam;
        public bool wallbehind;
        public int shortCut;
        public bool hive;
        public int waterInt;

        public Tile(int x, int y, TerrainType terrain, bool verticalBeam, bool horizontalBeam, bool wallbehind, int shortCut, int waterInt)
        {
            Terrain = terrain;
            this.verticalBeam = verticalBeam;
            this.horizontalBeam = horizontalBeam;
            this.wallbehind = wallbehind;
            this.shortCut = shortCut;
            this.waterInt = waterInt;
        }
    }
}

public class RoomSettings
{
    public List<RoomEffect> effects = new List<RoomEffect>();
    public RoomRain.DangerType DangerType;
    public float CeilingDrips;
    public bool wetTerrain;

    public float GetEffectAmount(RoomEffect.Type type)
    {
        foreach (RoomEffect effect in effects)
        {
            if (effect.type == type)
            {
                return effect.amount;
            }
        }
        return 0f;
    }

    public class RoomEffect
    {
        public enum Type
        {
            LethalWater,
            VoidSea
        }

        public Type type;
        public float amount;

        public RoomEffect(Type type, float amount)
        {
            this.type = type;
            this.amount = amount;
        }
    }
}

public class RoomRain
{
    public enum DangerType
    {
        None,
        Rain,
        AerieBlizzard
    }
}

public static class RoomPreprocessor
{
    // Older room layouts are converted by the host; lines in the current layout stay as they are.
    public static void VersionFix(ref string[] lines)
    {
    }
}

public class WaterFall : UpdatableAndDeletable
{
    public IntVector2 topLeft;
    public float flow;
    public int width;

    public WaterFall(Room room, IntVector2 topLeft, float flow, int width)
    {
        this.topLeft = topLeft;
        this.flow = flow;
        this.width = width;
    }
}

public class WormGrass : UpdatableAndDeletable
{
    public List<IntVector2> tiles;

    public WormGrass(Room room, List<IntVector2> tiles)
    {
        this.tiles = tiles;
    }
}

public class AbstractPhysicalObject
{
    public enum AbstractObjectType
    {
        Rock,
        Spear
    }

    public AbstractObjectType type;
    public WorldCoordinate pos;

    /// <summary>
    /// This stub keeps only type and pos, while the game's AbstractPhysicalObject also keeps world,
    /// realizedObject and ID.
    /// </summary>
    public AbstractPhysicalObject(World world, AbstractObjectType type, object realizedObject, WorldCoordinate pos, EntityID ID)
    {
        this.type = type;
        this.pos = pos;
    }
}

public class AbstractSpear : AbstractPhysicalObject
{
    /// <summary>
    /// The explosive flag is dropped here, while the game's AbstractSpear keeps it.
    /// </summary>
    public AbstractSpear(World world, object realizedObject, WorldCoordinate pos, EntityID ID, bool explosive)
        : base(world, AbstractObjectType.Spear, realizedObject, pos, ID)
    {
    }
}

public struct WorldCoordinate
{
    public int room;
    public int x;
    public int y;

    /// <summary>
    /// abstractNode is dropped here, while the game's WorldCoordinate keeps it as a field.
    /// </summary>
    public WorldCoordinate(int room, int x, int y, int abstractNode)
    {
        this.room = room;
        this.x = x;
        this.y = y;
    }
}

public struct EntityID
{
    /// <summary>
    /// Both arguments are dropped, so all IDs are alike here, while the game's EntityID keeps
    /// spawner and number.
    /// </summary>
    public EntityID(int spawner, int number)
    {
    }
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static IntVector2 operator +(IntVector2 a, IntVector2 b)
        {
            return new IntVector2(a.x + b.x, a.y + b.y);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}

namespace MoreSlugcats
{
    public class SnowSource : UpdatableAndDeletable
    {
    }

    public class LocalBlizzard : UpdatableAndDeletable
    {
    }
}
