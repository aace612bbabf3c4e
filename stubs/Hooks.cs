// Stand-in for the game's MonoMod hook events (the On.* namespace): each hook added receives the
// chain before it as orig, and the game's method runs the newest hook. The bottom of each chain is
// the host's own body. Hooks cannot be removed here, as the plug-in never removes them.
using System;

namespace On
{
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);

        internal static orig_OnModsInit OnModsInitChain = self => { };

        public static event hook_OnModsInit OnModsInit
        {
            add { orig_OnModsInit orig = OnModsInitChain; OnModsInitChain = self => value(orig, self); }
            remove { throw new NotSupportedException(); }
        }
    }

    public static class Room
    {
        public delegate void orig_LoadFromDataString(global::Room self, string[] lines);
        public delegate void hook_LoadFromDataString(orig_LoadFromDataString orig, global::Room self, string[] lines);
        public delegate void orig_SlugcatGamemodeUniqueRoomSettings(global::Room self, global::RainWorldGame game);
        public delegate void hook_SlugcatGamemodeUniqueRoomSettings(orig_SlugcatGamemodeUniqueRoomSettings orig, global::Room self, global::RainWorldGame game);
        public delegate void orig_AddObject(global::Room self, global::UpdatableAndDeletable obj);
        public delegate void hook_AddObject(orig_AddObject orig, global::Room self, global::UpdatableAndDeletable obj);

        /// <summary>
        /// The host's own load body does nothing in this stub, so a room gets its size, tiles and
        /// water only from hooks; the game's LoadFromDataString reads them from the lines itself.
        /// </summary>
        internal static orig_LoadFromDataString LoadFromDataStringChain = (self, lines) => { };
        internal static orig_SlugcatGamemodeUniqueRoomSettings SlugcatGamemodeUniqueRoomSettingsChain = (self, game) => { };
        internal static orig_AddObject AddObjectChain = (self, obj) => self.objects.Add(obj);

        public static event hook_LoadFromDataString LoadFromDataString
        {
            add { orig_LoadFromDataString orig = LoadFromDataStringChain; LoadFromDataStringChain = (self, lines) => value(orig, self, lines); }
            remove { throw new NotSupportedException(); }
        }

        public static event hook_SlugcatGamemodeUniqueRoomSettings SlugcatGamemodeUniqueRoomSettings
        {
            add { orig_SlugcatGamemodeUniqueRoomSettings orig = SlugcatGamemodeUniqueRoomSettingsChain; SlugcatGamemodeUniqueRoomSettingsChain = (self, game) => value(orig, self, game); }
            remove { throw new NotSupportedException(); }
        }

        public static event hook_AddObject AddObject
        {
            add { orig_AddObject orig = AddObjectChain; AddObjectChain = (self, obj) => value(orig, self, obj); }
            remove { throw new NotSupportedException(); }
        }
    }
}
