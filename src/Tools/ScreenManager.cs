using UnityEngine;

namespace Assets.Scripts.Tools
{
    public static class ScreenManager
    {
        /// <summary>
        /// Gets screen's top border world vertical value (gets from camera's pixel height)
        /// </summary>
        public static float TopBorder { get => Camera.main.ScreenToWorldPoint(new Vector3(0f, Camera.main.pixelHeight)).y; }

        /// <summary>
        /// Gets screen's low border world vertical value (gets from screen vertical = 0)
        /// </summary>
        public static float BottomBorder { get => Camera.main.ScreenToWorldPoint(Vector3.zero).y; }

        /// <summary>
        /// Gets screens left border world horizontal value (gets from screen horizontal = 0)
        /// </summary>
        public static float LeftBorder { get => Camera.main.ScreenToWorldPoint(Vector3.zero).x; }

        /// <summary>
        /// Gets screen's right border world horizontal value (gets from camera's pixel width)
        /// </summary>
        public static float RightBorder { get => Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0f)).x; }

        /// <summary>
        /// Gets screen's center point
        /// </summary>
        public static Vector3 ScreenStartCenter { get => new Vector3((RightBorder + LeftBorder) / 2f, (TopBorder + BottomBorder) / 2f); }

        /// <summary>
        /// Camera's view horizontal (right border minus left border)
        /// </summary>
        public static float ScreenWidthInWorld => RightBorder - LeftBorder;
    }
}
