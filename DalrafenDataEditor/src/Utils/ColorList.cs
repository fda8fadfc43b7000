using System.Drawing;

namespace DalrafenDataEditor.Utils
{
    /// <summary>
    /// Hands out light header colours in turn, starting over after the last one.
    /// </summary>
    public static class ColorList
    {
        private static readonly Color[] _colors =
        {
            Color.LightSkyBlue, Color.LightGreen, Color.Khaki, Color.LightSalmon, Color.Plum,
            Color.PaleTurquoise, Color.LightPink, Color.Wheat, Color.LightSteelBlue, Color.PaleGreen
        };

        private static int _next;

        public static Color GetNext()
        {
            var c = _colors[_next % _colors.Length];
            _next++;
            return c;
        }
    }
}
