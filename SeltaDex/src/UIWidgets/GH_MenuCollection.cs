/*
 * Keeps one unit's menus in a list and saves or restores each one under the key prefix/i, where i
 * is its list position. Read visits only menus already added, so a unit must build its menus in
 * the same order before reading.
 */
using System.Collections.Generic;
using GH_IO.Serialization;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// The extendable menus of one evaluation unit, in the order added.
    /// </summary>
    public class GH_MenuCollection
    {
        public List<GH_ExtendableMenu> Menus { get; } = new List<GH_ExtendableMenu>();

        public void AddMenu(GH_ExtendableMenu menu)
        {
            Menus.Add(menu);
        }

        public void Write(GH_IWriter writer, string key)
        {
            for (int i = 0; i < Menus.Count; i++)
            {
                Menus[i].Write(writer, key + "/" + i);
            }
        }

        public void Read(GH_IReader reader, string key)
        {
            // Saved entries beyond Menus.Count are never read.
            for (int i = 0; i < Menus.Count; i++)
            {
                Menus[i].Read(reader, key + "/" + i);
            }
        }
    }
}
