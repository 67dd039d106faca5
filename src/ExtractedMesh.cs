/*
 * Holds a sub-mesh cut from a larger mesh: its vertex and triangle arrays, plus maps from old
 * vertex indices and old triangle numbers to their new ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtractedMesh {
    
    public Vector3[] vertices;
    public int[] triangles;
    public IDictionary<int, int> oldToNewVertices;
    public IDictionary<int, int> oldToNewFaces;

    public ExtractedMesh( Vector3[] vertices, int[] triangles, IDictionary<int, int> oldToNewVertices, IDictionary<int, int> oldToNewFaces ) {
        this.vertices = vertices;
        this.triangles = triangles;
        this.oldToNewVertices = oldToNewVertices;
        this.oldToNewFaces = oldToNewFaces;
    }
}
