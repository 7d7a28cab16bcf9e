/*
 * Base class for hardware tiles that sizes each tile from resources whenever its DataContext
 * becomes an AttachedHardwareItem. Resource keys are built from the hardware type given to the
 * constructor plus the item's TileSize. The margin comes from TileSpacing through a fixed size
 * table.
 */
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Hardware.UI.ViewModels;
using static DortaTor.Csa.StringExtensions;

namespace DortaTor.Csa.Hardware.UI.Views.Tiles
{
    public abstract class HardwareItemBase : UserControl
    {
        private readonly string tileHeightKey;
        private readonly string tileWidthKey;

        protected HardwareItemBase(string attachedHardwareType)
        {
            // Keys end with "_" so the tile size can be appended. For a type "X" and a tile size
            // "M", the lookup is "XTileHeight_M".
            tileHeightKey = attachedHardwareType + "TileHeight_";
            tileWidthKey = attachedHardwareType + "TileWidth_";

            // Sizing is redone on every DataContext change, so a rebound tile picks up the new
            // item's preferences.
            DataContextChanged += AttachedHardwareItemViewDataContextChanged;
        }

        protected void GetUserPreferences()
        {
            if (DataContext is AttachedHardwareItem context)
            {
                // A resource for each size must exist as a double, because a missing one comes
                // back null and the unboxing cast throws.
                var height = (double)TryFindResource(tileHeightKey + context.TileSize);
                var width = (double)TryFindResource(tileWidthKey + context.TileSize);

                Height = height;
                Width = width;
                Margin = GetTileSpacingFromPreference(context.TileSpacing);
            }
        }

        /// <summary>
        /// "S", "M" and "L" map to 10, 15 and 20 on all sides; any other value gives 25.
        /// </summary>
        private Thickness GetTileSpacingFromPreference(string tilePaddingSize)
        {
            if (tilePaddingSize.EqualsOrdinal("S", true))
            {
                return new Thickness(10.0);
            }

            if (tilePaddingSize.EqualsOrdinal("M", true))
            {
                return new Thickness(15.0);
            }

            if (tilePaddingSize.EqualsOrdinal("L", true))
            {
                return new Thickness(20.0);
            }

            return new Thickness(25.0);
        }

        private void AttachedHardwareItemViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GetUserPreferences();
        }
    }
}
