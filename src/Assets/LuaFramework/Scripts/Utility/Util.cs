/*
 * Builds a board mask texture with one pixel per cell: white where a Square exists, clear
 * elsewhere.
 */
using FruitGarden;
using UnityEngine;

namespace LuaFramework
{
    public static class Util
    {
        /// <summary>
        /// 棋盘遮罩图：一格一像素，有格子为白色，其余透明
        /// </summary>
        public static Texture2D CreateMaskTexture(Square[,] squares, int rows, int cols)
        {
            Texture2D tex = new Texture2D(cols, rows);
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    // Pixel rows count up from the bottom, so with 3 rows, board row 0 goes to y
                    // 2.
                    tex.SetPixel(j, rows - 1 - i, squares[i, j] != null ? Color.white : Color.clear);
                }
            }
            tex.Apply();
            return tex;
        }
    }
}
