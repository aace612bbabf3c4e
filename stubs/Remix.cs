// Stand-in for the game's Remix options menu (Menu.Remix): it keeps each mod's options and the
// elements a tab is given; nothing is drawn.
using System.Collections.Generic;
using Menu.Remix.MixedUI;
using UnityEngine;

namespace Menu.Remix
{
    public static class MachineConnector
    {
        private static readonly Dictionary<string, OptionInterface> registered = new Dictionary<string, OptionInterface>();

        public static void SetRegisteredOI(string modID, OptionInterface oi)
        {
            registered[modID] = oi;
        }

        public static OptionInterface GetRegisteredOI(string modID)
        {
            return registered[modID];
        }
    }

    public class OptionInterface
    {
        public ConfigHolder config = new ConfigHolder();
        public OpTab[] Tabs;

        public virtual void Initialize()
        {
        }

        public virtual void Update()
        {
        }
    }

    public class ConfigHolder
    {
        public Configurable<T> Bind<T>(string key, T defaultValue)
        {
            return new Configurable<T>(key, defaultValue);
        }
    }

    public class Configurable<T>
    {
        public readonly string key;
        // A player's setting changes it.
        public T Value;

        public Configurable(string key, T defaultValue)
        {
            this.key = key;
            Value = defaultValue;
        }
    }
}

namespace Menu.Remix.MixedUI
{
    public class OpTab
    {
        public readonly string name;
        public readonly List<UIelement> items = new List<UIelement>();

        public OpTab(OptionInterface owner, string name)
        {
            this.name = name;
        }

        public void AddItems(params UIelement[] elements)
        {
            items.AddRange(elements);
        }
    }

    public class UIelement
    {
        public Vector2 pos;
        public string description = "";

        public UIelement(Vector2 pos)
        {
            this.pos = pos;
        }
    }

    public class OpContainer : UIelement
    {
        public OpContainer(Vector2 pos) : base(pos)
        {
        }
    }

    public class OpLabel : UIelement
    {
        public string text;

        /// <summary>
        /// bigText is ignored in this stub, while the game's OpLabel uses it to pick the larger
        /// font.
        /// </summary>
        public OpLabel(float posX, float posY, string text, bool bigText) : base(new Vector2(posX, posY))
        {
            this.text = text;
        }
    }

    public class OpCheckBox : UIelement
    {
        public Configurable<bool> cfg;

        public OpCheckBox(Configurable<bool> config, float posX, float posY) : base(new Vector2(posX, posY))
        {
            cfg = config;
        }
    }

    public class OpSlider : UIelement
    {
        public Configurable<int> cfg;
        public int max;

        /// <summary>
        /// length and vertical are ignored here, while in the game they set the slider's size on
        /// screen and its direction.
        /// </summary>
        public OpSlider(Configurable<int> config, Vector2 pos, int length, bool vertical) : base(pos)
        {
            cfg = config;
        }
    }
}
