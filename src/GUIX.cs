/*
 * Immediate-mode helpers: two selection grids that lay out GUI.Toggle cells in rows and columns
 * and return the chosen index, and a scroll view built from explicit scrollbars and two nested
 * groups. The scroll view must be closed with EndScrollView.
 */
using UnityEngine;
namespace Dranonor
{
public static class GUIX
{
    public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
    {
        int count = texts.Length;
        int columns = xCount;
        // Rows round up, e.g. 5 texts with xCount 2 give 3 rows, each a third of position.height.
        int rows = Mathf.CeilToInt((float)texts.Length / xCount);
        float cellWidth = position.width / columns;
        float cellHeight = position.height / rows;
        int col = 0;
        int row = 0;
        GUI.BeginGroup(position);
        for (int i = 0; i < count; i++)
        {
            bool isSelected = i == selected;
            // Cell rects are relative to position because of the group, and a toggle that reports
            // on makes its index the result.
            if (GUI.Toggle(new Rect(col * cellWidth, row * cellHeight, cellWidth, cellHeight), isSelected, texts[i]))
            {
                selected = i;
            }
            col++;
            // Cells fill left to right and wrap to the next row after xCount cells.
            if (col >= columns)
            {
                row++;
                col = 0;
            }
        }
        GUI.EndGroup();
        return selected;
    }

    public static int SelectionGrid(Rect position, int selected, string[] texts, GUIStyle[] styles, string[] tips, int xCount, float space)
    {
        int count = texts.Length;
        int columns = xCount;
        int rows = Mathf.CeilToInt((float)texts.Length / xCount);
        float cellWidth = position.width / columns;
        float cellHeight = position.height / rows;
        int col = 0;
        int row = 0;
        GUI.BeginGroup(position);
        for (int i = 0; i < count; i++)
        {
            bool isSelected = i == selected;
            // Each cell is narrowed by space to leave a gap on its right. styles and tips are
            // indexed per text, so each needs at least as many entries as texts.
            if (GUI.Toggle(new Rect(col * cellWidth, row * cellHeight, cellWidth - space, cellHeight), isSelected, new GUIContent(texts[i], tips[i]), styles[i]))
            {
                selected = i;
            }
            col++;
            if (col >= columns)
            {
                row++;
                col = 0;
            }
        }
        GUI.EndGroup();
        return selected;
    }

    public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect contentRect, bool useHorizontal, bool useVertical, GUIStyle hStyle, GUIStyle vStyle)
    {
        // barSize.x is the horizontal bar's height and barSize.y the vertical bar's width, both
        // taken from each style's size with no content.
        Vector2 barSize = new Vector2(hStyle.CalcSize(GUIContent.none).y, vStyle.CalcSize(GUIContent.none).x);
        Rect viewRect = position;
        if (useHorizontal)
        {
            viewRect.height -= barSize.x;
        }
        if (useVertical)
        {
            viewRect.width -= barSize.y;
        }
        if (useHorizontal)
        {
            // The bars run along the bottom and right of the shrunken view, so the bottom-right
            // corner stays empty when both are on.
            Rect hBarRect = new Rect(position.x, position.y + viewRect.height, viewRect.width, barSize.x);
            scrollPosition.x = GUI.HorizontalScrollbar(hBarRect, scrollPosition.x, viewRect.width, 0f, contentRect.width);
        }
        if (useVertical)
        {
            Rect vBarRect = new Rect(position.x + viewRect.width, position.y, barSize.y, viewRect.height);
            // The visible extent is passed as the thumb size, so the value runs from 0 to content
            // minus view, e.g. 0 to 300 for 500-high content in a 200-high view.
            scrollPosition.y = GUI.VerticalScrollbar(vBarRect, scrollPosition.y, viewRect.height, 0f, contentRect.height);
        }
        GUI.BeginGroup(viewRect);
        // Offsetting the inner group by the negative scroll position moves the content, and the
        // outer group clips it to the view.
        contentRect.x = -scrollPosition.x;
        contentRect.y = -scrollPosition.y;
        GUI.BeginGroup(contentRect);
        return scrollPosition;
    }

    public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect contentRect, bool useHorizontal, bool useVertical)
    {
        return BeginScrollView(position, scrollPosition, contentRect, useHorizontal, useVertical, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar);
    }

    public static void EndScrollView()
    {
        // Closes the content group first, then the view group opened by BeginScrollView.
        GUI.EndGroup();
        GUI.EndGroup();
    }
}
}
