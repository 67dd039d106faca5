/*
 * On every frame, gives each Canvas under this object a sorting order counting down from maxLevel,
 * in the order GetComponentsInChildren returns them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DepthDependingHierarchyIndex : MonoBehaviour {
    public int maxLevel = 200;

    private void Update() {
        Refresh();
    }

    public void Refresh() {
        var canvases = GetComponentsInChildren<Canvas>();
        for (var i = canvases.Length - 1; i >= 0; --i) {
            // Dirty sorting order refresh trick
            canvases[i].sortingOrder = -1000;
            // For example, three canvases with maxLevel 200 get 200, 199 and 198.
            canvases[i].sortingOrder = maxLevel - i;
        }
    }
}
