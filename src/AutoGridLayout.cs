/*
 * Resizes the grid cells so that a fixed number of columns (or rows, when m_IsColumn is false)
 * fills this RectTransform exactly, and works out the other count from the number of children. The
 * cell size is recomputed on every horizontal layout pass, after the base pass, from the rect size
 * minus the padding and the gaps between cells.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[AddComponentMenu("Layout/Auto Grid Layout Group", 152)]
public class AutoGridLayout : GridLayoutGroup 
{
    [SerializeField]
    private bool m_IsColumn;
    [SerializeField]
    private int m_Column = 1;
    [SerializeField]
    private int m_Row = 1;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();

        float columns = -1;
        float rows = -1;

        if (m_IsColumn)
        {
            columns = m_Column;
            if (columns <= 0)
                columns = 1;

            // columns is a float, so this division is not truncated. With 7 children in 3 columns
            // the result is 2.33, which rounds up to 3 rows.
            rows = Mathf.CeilToInt(transform.childCount / columns);
        }
        else
        {
            rows = m_Row;
            if (rows <= 0)
                rows = 1;

            columns = Mathf.CeilToInt(transform.childCount / rows);
        }

        float cellHeight = (rectTransform.rect.height - (rows - 1) * spacing.y - (padding.top + padding.bottom)) ;
        float cellWidth = (rectTransform.rect.width - (columns - 1) * spacing.x - (padding.right + padding.left));

        // Example: a width of 500 with 3 columns, spacing.x 10 and padding 20 on each side gives
        // 500 - 20 - 40 = 440, so each cell is about 146.7 wide.
        Vector2 cellSize = new Vector2(cellWidth / columns, cellHeight / rows);
        this.cellSize = cellSize;
    }
}
