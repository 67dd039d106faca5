/*
 * Works out the cell aspect that lets a grid's cells exactly fill the rect and passes it to
 * AutoGridCellSize, which then resizes the cells. It recomputes on enable, when the rect size
 * changes, and on every edit-mode frame.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(AutoGridCellSize))]
public class AutoGridCellAspect : MonoBehaviour {
	private RectTransform rt;
	private GridLayoutGroup glg;
    private AutoGridCellSize agcs;

	/// <summary>
	/// Row or column count used for whichever axis the grid does not fix itself.
	/// </summary>
	public int constraintCount = 1;

    private void Update() {
        if (Application.isEditor && !Application.isPlaying) {
            // Fetches the components again on each edit-mode frame before refreshing.
            Awake();
            Refresh();
        }
    }

	private void Awake() {
		rt = transform as RectTransform;
		glg = GetComponent<GridLayoutGroup>();
        agcs = GetComponent<AutoGridCellSize>();
	}

    private void OnEnable() {
        Refresh();
    }

    private void OnRectTransformDimensionsChange() {
        Refresh();
    }

    public void Refresh() {
		if (glg != null) {
			var rect = rt.rect;
			var nColumns = constraintCount;
			var nRows = constraintCount;

			switch (glg.constraint) {
				case GridLayoutGroup.Constraint.FixedColumnCount:
				nColumns = glg.constraintCount;
				break;

				case GridLayoutGroup.Constraint.FixedRowCount:
				nRows = glg.constraintCount;
				break;
			}

			var availWidth = rect.width - glg.padding.left - glg.padding.right - glg.spacing.x * (nColumns - 1);
			var availHeight = rect.height - glg.padding.top - glg.padding.bottom - glg.spacing.y * (nRows - 1);
			// For example, width 400, padding 10 and 10, spacing 10 and three columns give
			// (400-20-20)/3 = 120. A height of 200 over two rows gives 100, so the aspect is 1.2.
			var fractionX = availWidth / nColumns;
			var fractionY = availHeight / nRows;
			// Setting this property makes AutoGridCellSize refresh at once.
			agcs.CellAspectRatio = fractionX / fractionY;
		}
    }
}
