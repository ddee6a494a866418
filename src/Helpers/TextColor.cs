/*
 * Provides named colors for text, each as a property that builds a TaleWorlds Color from red,
 * green and blue components between 0 and 1. Because these are expression-bodied properties, every
 * read constructs a fresh value rather than returning a stored field.
 */
using TaleWorlds.Library;

namespace RebellionCreateKingdom.Helpers
{
    public static class TextColor
    {
        // 基本色
        public static Color White => new Color(1f, 1f, 1f);
        public static Color Black => new Color(0f, 0f, 0f);
        public static Color Red => new Color(1f, 0f, 0f);
        public static Color Green => new Color(0f, 1f, 0f);
        public static Color Blue => new Color(0f, 0f, 1f);
        public static Color Cyan => new Color(0f, 1f, 1f);
        public static Color Magenta => new Color(1f, 0f, 1f);
        public static Color Yellow => new Color(1f, 1f, 0f);
        /// <summary>
        /// Half steps mix channels: full red with half green gives orange.
        /// </summary>
        public static Color Orange => new Color(1f, 0.5f, 0f);
        /// <summary>
        /// Purple is magenta at half strength, with 0.5 on red and on blue.
        /// </summary>
        public static Color Purple => new Color(0.5f, 0f, 0.5f);
        public static Color Pink => new Color(1f, 0.4f, 0.7f);
        public static Color Brown => new Color(0.6f, 0.4f, 0.2f);
        public static Color Teal => new Color(0f, 0.5f, 0.5f);
        public static Color Indigo => new Color(0.3f, 0f, 0.5f);

        // その他の色
        public static Color Gold => new Color(1f, 0.84f, 0f);
        /// <summary>
        /// Equal components give grays; Silver sits at three quarters of white.
        /// </summary>
        public static Color Silver => new Color(0.75f, 0.75f, 0.75f);
        public static Color Bronze => new Color(0.8f, 0.5f, 0.2f);
        public static Color Lavender => new Color(0.9f, 0.7f, 1f);
        public static Color Emerald => new Color(0.31f, 0.78f, 0.47f);
        public static Color Ruby => new Color(0.88f, 0.07f, 0.24f);
        public static Color Turquoise => new Color(0.25f, 0.88f, 0.82f);
        /// <summary>
        /// SlateGray leans slightly toward blue, its components rising from 0.44 to 0.56.
        /// </summary>
        public static Color SlateGray => new Color(0.44f, 0.5f, 0.56f);
        public static Color MidnightBlue => new Color(0.1f, 0.1f, 0.44f);
        public static Color Chocolate => new Color(0.82f, 0.41f, 0.12f);
        public static Color Olive => new Color(0.5f, 0.5f, 0f);
        public static Color Orchid => new Color(0.85f, 0.44f, 0.84f);
        public static Color SkyBlue => new Color(0.53f, 0.81f, 0.92f);
        public static Color Lime => new Color(0.74f, 1f, 0f);
        /// <summary>
        /// Maroon and Navy are half-strength red and blue, darker than Red and Blue above.
        /// </summary>
        public static Color Maroon => new Color(0.5f, 0f, 0f);
        public static Color Navy => new Color(0f, 0f, 0.5f);
        public static Color Salmon => new Color(0.98f, 0.5f, 0.45f);
        public static Color SteelBlue => new Color(0.27f, 0.51f, 0.71f);
        public static Color Tomato => new Color(1f, 0.39f, 0.28f);
        public static Color Mint => new Color(0.67f, 0.93f, 0.82f);
        public static Color Peach => new Color(1f, 0.8f, 0.64f);
        public static Color Coral => new Color(1f, 0.5f, 0.31f);
        public static Color DeepSkyBlue => new Color(0f, 0.75f, 1f);
        /// <summary>
        /// DarkGreen keeps only 0.39 on green, so it is much darker than Green.
        /// </summary>
        public static Color DarkGreen => new Color(0f, 0.39f, 0f);
        public static Color DarkViolet => new Color(0.58f, 0f, 0.83f);
        public static Color DarkOrange => new Color(1f, 0.55f, 0f);
        public static Color LightPink => new Color(1f, 0.71f, 0.76f);
        public static Color MediumAquamarine => new Color(0.4f, 0.8f, 0.67f);
        public static Color MediumPurple => new Color(0.58f, 0.44f, 0.86f);
        public static Color OliveDrab => new Color(0.42f, 0.56f, 0.14f);
        /// <summary>
        /// PaleGoldenrod has high values on all three channels, so it is close to white with a
        /// yellow tint.
        /// </summary>
        public static Color PaleGoldenrod => new Color(0.93f, 0.91f, 0.67f);
    }

}
