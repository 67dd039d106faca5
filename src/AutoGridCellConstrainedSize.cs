/*
 * Resizes only the constrained axis of a GridLayoutGroup's cells, so that the fixed number of
 * columns or rows fills the rect; the other axis keeps its set size. Rect size changes are only
 * flagged and are applied in the next Update. In edit mode it refreshes on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class AutoGridCellConstrainedSize : MonoBehaviour {
	private RectTransform rt;
	private GridLayoutGroup glg;

    private bool needsRefresh;

	private void Awake() {
		rt = transform as RectTransform;
		glg = GetComponent<GridLayoutGroup>();
	}

    private void OnEnable() {
        Refresh();
    }

    private void OnRectTransformDimensionsChange() {
        // Only flags the change; Update performs the refresh.
        needsRefresh = true;
    }

    private void Update() {
        if (needsRefresh || (Application.isEditor && !Application.isPlaying)) {
            Refresh();
        }
    }

    public void Refresh() {
        needsRefresh = false;
        if (glg != null) {
            var size = 0.0f;
			// A Flexible grid matches no case and is left unchanged.
			switch (glg.constraint) {
				case GridLayoutGroup.Constraint.FixedColumnCount:
				// For example, width 300, horizontal padding 20, spacing 10 and four columns give
				// (300 - (20 + 30)) / 4 = 62.5.
				size = (rt.rect.width - (glg.padding.horizontal + (glg.spacing.x * (glg.constraintCount - 1)))) / glg.constraintCount;
				glg.cellSize = new Vector2(size, glg.cellSize.y);
				break;
				
				case GridLayoutGroup.Constraint.FixedRowCount:
				size = (rt.rect.height - glg.padding.top - glg.padding.bottom - (glg.spacing.y * (glg.constraintCount - 1))) / glg.constraintCount;
				glg.cellSize = new Vector2(glg.cellSize.x, size);
				break;
			}
        }
    }
}
