/*
 * Maps a diagram index to one of eighteen fixed colors, cycling through them for large indices and
 * using black for negative ones. The palette is nine hue families, each with dark, medium and
 * light shades, and only the dark and medium shades are placed in the lookup array.
 */
using System.Drawing;

namespace Mimera.Htpd.PDC
{
    public static class ColorService
    {
        /// <summary>
        /// Wraps with modulo over the 18 palette entries. For example, index 20 gives 20 % 18 = 2,
        /// which is C3Dark, and index 0 gives C9Dark.
        /// </summary>
        public static Color GetDiagramColor(int index)
        {
            // Negative indices would give a negative modulo result and an out-of-range array
            // access, so they are sent to black instead.
            if (index >= 0)
            {
                return DiagramColors[index % DiagramColors.Length];
            }
            return Color.Black;
        }
        #region Const values

        private static readonly Color C1Dark = Color.FromArgb(85, 85, 170);

        private static readonly Color C1Medium = Color.FromArgb(162, 162, 208);

        private static readonly Color C1Light = Color.FromArgb(221, 221, 238);

        private static readonly Color C2Dark = Color.FromArgb(85, 128, 170);

        private static readonly Color C2Medium = Color.FromArgb(162, 185, 208);

        private static readonly Color C2Light = Color.FromArgb(221, 230, 238);

        private static readonly Color C3Dark = Color.FromArgb(85, 170, 170);

        private static readonly Color C3Medium = Color.FromArgb(162, 208, 208);

        private static readonly Color C3Light = Color.FromArgb(221, 238, 238);

        private static readonly Color C4Dark = Color.FromArgb(85, 170, 128);

        private static readonly Color C4Medium = Color.FromArgb(162, 208, 185);

        private static readonly Color C4Light = Color.FromArgb(221, 238, 230);

        private static readonly Color C5Dark = Color.FromArgb(128, 170, 85);

        private static readonly Color C5Medium = Color.FromArgb(185, 208, 162);

        private static readonly Color C5Light = Color.FromArgb(230, 238, 221);

        private static readonly Color C6Dark = Color.FromArgb(190, 190, 126);

        private static readonly Color C6Medium = Color.FromArgb(219, 219, 185);

        private static readonly Color C6Light = Color.FromArgb(242, 242, 229);

        private static readonly Color C7Dark = Color.FromArgb(170, 170, 85);

        private static readonly Color C7Medium = Color.FromArgb(208, 208, 162);

        private static readonly Color C7Light = Color.FromArgb(238, 238, 221);

        private static readonly Color C8Dark = Color.FromArgb(170, 128, 85);

        private static readonly Color C8Medium = Color.FromArgb(208, 185, 162);

        private static readonly Color C8Light = Color.FromArgb(238, 230, 221);

        private static readonly Color C9Dark = Color.FromArgb(170, 85, 85);

        private static readonly Color C9Medium = Color.FromArgb(208, 162, 162);

        private static readonly Color C9Light = Color.FromArgb(238, 221, 221);

        /// <summary>
        /// All nine dark shades come first and the nine medium shades follow in the same hue order.
        /// Indices 0 to 8 are therefore dark, and 9 to 17 repeat those hues in medium, starting
        /// with C9Medium at 9.
        /// </summary>
        private static readonly Color[] DiagramColors = { C9Dark, C1Dark, C3Dark, C5Dark, C7Dark, C2Dark, C4Dark, C6Dark, C8Dark, C9Medium, C1Medium, C3Medium, C5Medium, C7Medium, C2Medium, C4Medium, C6Medium, C8Medium };
        #endregion
    }
}
