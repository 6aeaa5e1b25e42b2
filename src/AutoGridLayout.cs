using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grid that sizes cells to fill its rect. It fixes either the column count (m_IsColumn) or the row
/// count, and derives the other from the number of children.
/// </summary>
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

        float parentWidth = -1;
        float parentHeight = -1;

        if (m_IsColumn)
        {
            parentWidth = m_Column;
            if (parentWidth <= 0)
                parentWidth = 1;

            // Float division keeps the rounding up. For example, 7 children in 3 columns give
            // ceil(7/3) = 3 rows.
            parentHeight = Mathf.CeilToInt(transform.childCount / parentWidth);
        }
        else
        {
            parentHeight = m_Row;
            if (parentHeight <= 0)
                parentHeight = 1;

            parentWidth = Mathf.CeilToInt(transform.childCount / parentHeight);
        }

        float cellHeight = (rectTransform.rect.height - (parentHeight - 1) * spacing.y - (padding.top + padding.bottom)) ;
        float cellWidth = (rectTransform.rect.width - (parentWidth - 1) * spacing.x - (padding.right + padding.left));

        // For example, width 300, 3 columns, spacing 10 and no padding give (300 - 20) / 3 ≈ 93.3
        // per cell.
        Vector2 cellSize = new Vector2(cellWidth / parentWidth, cellHeight / parentHeight);
        this.cellSize = cellSize;
    }
}
