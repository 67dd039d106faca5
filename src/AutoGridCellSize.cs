/*
 * Sets a GridLayoutGroup's cell size from a width-to-height aspect ratio. With a fixed column or
 * row count, the cells fill the rect along that axis and the other side follows the ratio; a
 * Flexible grid keeps its cell width and derives the height. Setting the ratio through the
 * property refreshes at once, while rect size changes are flagged and applied in the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class AutoGridCellSize : MonoBehaviour {
    /// <summary>
    /// Width divided by height; AutoGridCellAspect writes it through CellAspectRatio.
    /// </summary>
    [SerializeField]
    private float cellAspectRatio;
    
	private RectTransform rt;
	private GridLayoutGroup glg;

    private bool needsRefresh;

    public float CellAspectRatio {
        get {
            return cellAspectRatio;
        }
        set {
            cellAspectRatio = value;
            Refresh();
        }
    }

    private void Update() {
        if (needsRefresh || (Application.isEditor && !Application.isPlaying)) {
            Refresh();
        }
    }

	private void Awake() {
		rt = transform as RectTransform;
		glg = GetComponent<GridLayoutGroup>();
        // A zero ratio would divide by zero in Refresh, so it falls back to square cells.
        if (cellAspectRatio == 0.0f) {
            cellAspectRatio = 1.0f;
        }
	}

    private void OnEnable() {
        Refresh();
    }

    private void OnRectTransformDimensionsChange() {
        needsRefresh = true;
    }

    public void Refresh() {
        needsRefresh = false;
        if (glg != null) {
            var size = 0.0f;
			switch (glg.constraint) {
				case GridLayoutGroup.Constraint.Flexible:
				glg.cellSize = new Vector2(glg.cellSize.x, glg.cellSize.x / cellAspectRatio);
				break;
				
				case GridLayoutGroup.Constraint.FixedColumnCount:
				size = (rt.rect.width - glg.padding.left - glg.padding.right - (glg.spacing.x * (glg.constraintCount - 1))) / glg.constraintCount;
				glg.cellSize = new Vector2(size, size / cellAspectRatio);
				break;
				
				case GridLayoutGroup.Constraint.FixedRowCount:
				// For example, height 200, no padding, spacing 10 and two rows give (200-10)/2 =
				// 95. A ratio of 1.5 then makes the cells 142.5 wide.
				size = (rt.rect.height - glg.padding.top - glg.padding.bottom - (glg.spacing.y * (glg.constraintCount - 1))) / glg.constraintCount;
				glg.cellSize = new Vector2(size * cellAspectRatio, size);
				break;
			}
        }
    }
}
