/*
 * Colors a Text with a vertical two-color gradient by painting each glyph quad's top corners with
 * colorTop and its bottom corners with colorBottom.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gradient
/// </summary>
[RequireComponent(typeof(Text))]
public class TextGradient : GamestrapEffect
{
    #region User definations
    public Color colorTop = Color.red;
    public Color colorBottom = Color.green;
    #endregion

    #region Override Functions

    /// <summary>
    /// UIVertex is a struct, so it is copied out, recolored and stored back at the same index.
    /// </summary>
    static void setColor(List<UIVertex> verts, int index, Color32 c)
    {
        UIVertex vertex = verts[index];
        vertex.color = c;
        verts[index] = vertex;
    }

    public override void ModifyVerticesWrapper(List<UIVertex> verts)
    {
        // Walks the triangle stream one quad, six vertices, at a time. Indices 0, 1 and 5 get
        // colorTop and 2, 3 and 4 get colorBottom, matching where the Text mesh places each
        // glyph's top and bottom corners in its two triangles.
        for (int i = 0; i < verts.Count; i += 6)
        {
            setColor (verts, i + 0, colorTop);
            setColor (verts, i + 1, colorTop);
            setColor (verts, i + 2, colorBottom);

            setColor (verts, i + 3, colorBottom);
            setColor (verts, i + 4, colorBottom);
            setColor (verts, i + 5, colorTop);

            
        }
    }
    #endregion
}
