/*
 * Base class for UI mesh effects: while the component is active it copies the graphic's vertices
 * into a flat triangle list, lets a subclass edit that list in ModifyVerticesWrapper, then
 * rebuilds the mesh from the edited list.
 */
using UnityEngine;

public abstract class GamestrapEffect : UnityEngine.UI.BaseMeshEffect
{
    #region Functions

    public abstract void ModifyVerticesWrapper(System.Collections.Generic.List<UIVertex> vertexList);

    #endregion

    #region Override Functions

    public override void ModifyMesh(UnityEngine.UI.VertexHelper vh)
    {
        if (!this.IsActive())
        {
            return;
        }

        System.Collections.Generic.List<UIVertex> vertexList = new System.Collections.Generic.List<UIVertex>();
        // GetUIVertexStream yields three vertices per triangle, six per quad, which is the layout
        // subclasses index into.
        vh.GetUIVertexStream(vertexList);
        this.ModifyVerticesWrapper(vertexList);
        // Clearing first and then adding the triangle stream replaces the mesh with the edited
        // list, including any vertices a subclass appended.
        vh.Clear();
        vh.AddUIVertexTriangleStream(vertexList);
    }

    #endregion

    #region Tool Functions

    public void SetVertexColor(System.Collections.Generic.List<UIVertex> vertexList, int index, Color color)
    {
        // UIVertex is a struct, so the element is copied out, changed and written back; assigning
        // to vertexList[index].color directly would not compile.
        UIVertex vertex = vertexList[index];
        vertex.color = color;
        vertexList[index] = vertex;
    }

    #endregion
}
