/*
 * Shows the lines of a RoundShapeLocalLines set as gizmos, resolving them against the shape held
 * by a RoundShape2DAsset, and copies that line set to and from a RoundShapeLocalLinesAsset. Copies
 * go through JSON overwrite, so the destination object is kept and only its serialised fields
 * change. Gizmos draw every frame in Always mode, only while selected in IfSelected mode, and not
 * at all in Never mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
  public class RoundShapeLocalLinesEditor : MonoBehaviour
  {
    public enum DrawGizmosMode
    {
      Never, IfSelected, Always
    }

    [Header("Shape")]
    [SerializeField]
    private RoundShape2DAsset shapeAsset = default;
    [Header("Target Lines")]
    [SerializeField]
    private RoundShapeLocalLinesAsset targetAsset = default;
    [SerializeField]
    private RoundShapeLocalLines target = new RoundShapeLocalLines();

    [Header("Debug")]
    public DrawGizmosMode drawGizmos = DrawGizmosMode.Always;
    public bool drawLines = true;
    public Color linesGizmosColor = Color.red;
    
    // ========================== PROPERTIES ========================== //

    public RoundShapeLocalLines Target
    {
      get { return target; }
      set { target = value; }
    }
    public RoundShapeLocalLinesAsset TargetAsset
    {
      get { return targetAsset; }
      set { targetAsset = value; }
    }

    // ========================== PUBLIC METHODS ========================== //

    private void Copy(RoundShapeLocalLines source, RoundShapeLocalLines target)
    {
      string jsonData = JsonUtility.ToJson(source);
      // Overwriting keeps the destination instance, so anything holding the asset's Lines object
      // sees the new values without reassignment.
      JsonUtility.FromJsonOverwrite(jsonData, target);
    }
    
    public void LoadFromAsset()
    {
      if(targetAsset != null && targetAsset.Lines != null)
      {
        // A null target is recreated before loading, so loading also repairs a missing local set.
        if(target == null)
        {
          target = new RoundShapeLocalLines();
        }
        Copy(targetAsset.Lines, target);
      }
    }
    public void SaveToAsset()
    {
      if(targetAsset != null && target != null)
      {
        // The asset gets a fresh line set when it has none, so saving never fails only because of
        // that.
        if(targetAsset.Lines == null)
        {
          targetAsset.Lines = new RoundShapeLocalLines();
        }
        Copy(target, targetAsset.Lines);
      }
    }

    // ========================== GIZMOS ========================== //

    private void OnDrawGizmos()
    {
      if(drawGizmos == DrawGizmosMode.Always)
      {
        DrawGizmos();
      }
    }

    private void OnDrawGizmosSelected()
    {
      if(drawGizmos == DrawGizmosMode.IfSelected)
      {
        DrawGizmos();
      }
    }

    private void DrawGizmos()
    {
      if(target == null || shapeAsset == null)
      {
        return;
      }
      // In the editor outside play mode this is the asset's serialised shape; in play mode it is
      // the asset's runtime clone.
      RoundShape2D shape = shapeAsset.Shape;
      if(shape == null)
      {
        return;
      }
      Transform tr = transform;
      if(drawLines)
      {
        Gizmos.color = linesGizmosColor;
        List<RoundShapeLocalLines.Line> lines = target.Lines;
        int count = lines != null ? lines.Count : 0;
        for(int i = count - 1; i >= 0; i--)
        {
          RoundShapeLocalLines.Line line = lines[i];
          if(line == null)
          {
            continue;
          }
          // Lines whose link or nodes cannot be found in the shape are skipped silently. Endpoints
          // are in shape space and go to DrawLine together with the transform.
          if(line.TryGetPointPositions(shape, out Vector2 start, out Vector2 end))
          {
            GizmosUtils.DrawLine(tr, start, end);
          }
        }
      }
    }
  }
}
