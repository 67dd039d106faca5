/*
 * Applies a fixed matrix to the running position of each vertex that passes the predicate, and
 * passes every other vertex through unchanged.
 */
using UnityEngine;

public class TransformMatrixVerticesTransformation : IVerticesTransformation {
    public int order;
    public Matrix4x4 matrix;
    public System.Predicate<VertexData> affectVertexCondition;

    public TransformMatrixVerticesTransformation(int order, Matrix4x4 matrix, System.Predicate<VertexData> affectVertexCondition) {
        this.order = order;
        this.matrix = matrix;
        this.affectVertexCondition = affectVertexCondition ?? (v => true);
    }

    public int Order {
        get { return order; }
    }

    public Vector3 GetTransformedPosition(MeshData mesh, VertexData vertex, Vector3 previousOrderResult, Vector3 currentOrderResult) {
        if (!affectVertexCondition(vertex)) {
            return currentOrderResult;
        }
        // MultiplyPoint applies the full matrix, translation included, to the result of the
        // earlier transformations.
        return matrix.MultiplyPoint(currentOrderResult);
    }
}
