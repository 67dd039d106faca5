/*
 * Sets the sibling GridLayoutGroup's cell size per axis to the largest min or preferred size among
 * its children, chosen by the two fit modes, much as a ContentSizeFitter would do for one cell.
 * Refresh runs in LateUpdate once every refreshIntervalFrames+1 frames. It also runs on the next
 * LateUpdate after the component is enabled or its dimensions change. With the default of 4,
 * refreshes happen on frames 0, 5, 10 and so on.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class GridCellsContentSizeFitter : MonoBehaviour {

    public int refreshIntervalFrames = 4;
    public ContentSizeFitter.FitMode horizontalFit;
    public ContentSizeFitter.FitMode verticalFit;
    
    private int framesToNextRefresh;
    private GridLayoutGroup glg;

    private void Awake() {
        glg = GetComponent<GridLayoutGroup>();
    }

    private void OnEnable() {
        framesToNextRefresh = 0;
    }

    void OnRectTransformDimensionsChange() {
        framesToNextRefresh = 0;
    }

    private void LateUpdate() {
        if(framesToNextRefresh <= 0) { 
            framesToNextRefresh = refreshIntervalFrames;
            Refresh();
        }else {
            framesToNextRefresh--;
        }
    }

    /// <summary>
    /// Refresh the cell size
    /// </summary>
    public void Refresh() {
        Transform t = transform;
        int childCount = t.childCount;

        if(childCount == 0) {
            return;
        }

        Vector2 size = glg.cellSize;
        float width = size.x;
        float height = size.y;
        // PreferredSize reads only preferredWidth with a default of 0, not the larger of min and
        // preferred. An unconstrained axis returns the current cell size for every child, so it
        // stays as it was.
        System.Func<RectTransform, float> horFunc = horizontalFit switch { 
            ContentSizeFitter.FitMode.MinSize => LayoutUtility.GetMinWidth,
            ContentSizeFitter.FitMode.PreferredSize => (RectTransform rt) => { return LayoutUtility.GetLayoutProperty(rt, e => { return e.preferredWidth; }, 0); },
            _ => (RectTransform rt) => { return width; },
        };
        System.Func<RectTransform, float> vertFunc = verticalFit switch { 
            ContentSizeFitter.FitMode.MinSize => LayoutUtility.GetMinHeight,
            ContentSizeFitter.FitMode.PreferredSize => (RectTransform rt) => { return LayoutUtility.GetLayoutProperty(rt, e => { return e.preferredHeight; }, 0); },
            _ => (RectTransform rt) => { return height; },
        };

        // Each axis takes the maximum over the RectTransform children; if no child is a
        // RectTransform, the cell size becomes zero.
        size = Vector2.zero;
        for (int i = childCount-1; i >= 0; i--) {
            RectTransform child = t.GetChild(i) as RectTransform;
            
            if(child != null) {
                float w = horFunc(child);
                
                if(w > size.x) {
                    size.x = w;
                }

                float h = vertFunc(child);

                if (h > size.y) {
                    size.y = h;
                }
            }
        }

        glg.cellSize = size;
    }
}
