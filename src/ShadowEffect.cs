/*
 * Draws a drop shadow under a UI graphic by duplicating its vertices. Each original vertex is
 * appended to the end of the list, while the copy left at its old index is shifted by the effect
 * distance and recolored, so the shadow is drawn first, beneath the original. Shadow alpha fades
 * from the effect color's alpha toward the end alpha across the area outside the original's
 * bounding box, and can be scaled by each source vertex's own alpha. The property setters store
 * the value and mark the graphic's vertices dirty so the mesh is rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShadowEffect : GamestrapEffect
{
    /// <summary>
    /// Effect Color
    /// </summary>
    [SerializeField]
    private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

    /// <summary>
    /// Effect distance
    /// </summary>
    [SerializeField]
    private Vector2 m_EffectDistance = new Vector2(1f, -1f);

    /// <summary>
    /// Use alpha from original UI
    /// </summary>
    [SerializeField]
    private bool m_BlendOriginAlpha = true;

    /// <summary>
    /// Effect color for end of shadow
    /// </summary>
    [SerializeField]
    [Range(0, 255)]
    private int m_EffectEndAlpha = 0;

    /// <summary>
    /// Max effect distance
    /// </summary>
    private const float kMaxEffectDistance = 600f;

    #region Properties
    /// <summary>
    /// Effect color
    /// </summary>
    public Color effectColor
    {
        get { return m_EffectColor; }
        set
        {
            // Marks the mesh dirty on every set, even if the color is unchanged.
            m_EffectColor = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    /// <summary>
    /// Effect distance
    /// </summary>
    public Vector2 effectDistance
    {
        get { return m_EffectDistance; }
        set
        {
            // Each axis is clamped to plus or minus 600 before the comparison, so (700, -900) is
            // stored as (600, -600). A value equal to the current one skips the dirty mark.
            if (value.x > kMaxEffectDistance)
                value.x = kMaxEffectDistance;
            if (value.x < -kMaxEffectDistance)
                value.x = -kMaxEffectDistance;

            if (value.y > kMaxEffectDistance)
                value.y = kMaxEffectDistance;
            if (value.y < -kMaxEffectDistance)
                value.y = -kMaxEffectDistance;

            if (m_EffectDistance == value)
                return;

            m_EffectDistance = value;

            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    /// <summary>
    /// Shadow effect
    /// </summary>
    public bool blendOriginAlpha
    {
        get { return m_BlendOriginAlpha; }
        set
        {
            m_BlendOriginAlpha = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }
    #endregion

    #region Common Functions
    protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int endAlpha, int start, int end, float x, float y)
    {
        UIVertex vt;
        // Returning on an empty list matters because the Min and Max calls below throw on an empty
        // sequence.
        if (verts.Count == 0)
            return;
        // Bounding box of the original vertices, taken once before any copy is appended or moved;
        // alpha fades only where a shifted vertex lands outside it.
        float min_y = verts.Min(t => t.position.y);
        float max_y = verts.Max(t => t.position.y);
        float min_x = verts.Min(t => t.position.x);
        float max_x = verts.Max(t => t.position.x);

        // Reserves room for the appended originals up front so Add does not grow the list several
        // times.
        int neededCpacity = verts.Count + end - start;
        if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;

        for (int i = start; i < end; ++i)
        {
            vt = verts[i];
            // The unshifted original goes to the end of the list; index i is then reused for the
            // shadow copy.
            verts.Add(vt);

            Vector3 v = vt.position;
            v.x += x;
            v.y += y;
            vt.position = v;

            Color32 newColor = color;
            float oAlpah = color.a;
            float temp_x = oAlpah;
            float temp_y = oAlpah;

            if (v.x > max_x)
            {
                // The fraction is how far the vertex lies past the box edge relative to the
                // offset, and Mathf.Lerp clamps it to 0..1. With distance.x = 4, a vertex 2 past
                // max_x, color alpha 128 and end alpha 0, t = 0.5 and temp_x = 64.
                temp_x = Mathf.Lerp(oAlpah, endAlpha, (vt.position.x - max_x) / effectDistance.x);
                if (v.y < min_y)
                {
                    temp_y = Mathf.Lerp(oAlpah, endAlpha, (v.y - min_y) / effectDistance.y);
                    // In a corner region both axes fade, and the alpha is the average of the two
                    // fades.
                    newColor.a = (byte)((temp_x + temp_y) * 0.5f);
                }
                else if (v.y > max_y)
                {
                    temp_y = Mathf.Lerp(oAlpah, endAlpha, (v.y - max_y) / effectDistance.y);
                    newColor.a = (byte)((temp_x + temp_y) * 0.5f);
                }
                else
                {
                    newColor.a = (byte)temp_x;
                }
            }
            else if (v.x < min_x)
            {
                // On the left side the numerator is negative, so the fraction is positive only
                // when distance.x is negative too; otherwise Lerp clamps it to 0 and the full
                // alpha remains.
                temp_x = Mathf.Lerp(oAlpah, endAlpha, (v.x - min_x) / effectDistance.x);
                if (v.y < min_y)
                {
                    temp_y = Mathf.Lerp(oAlpah, endAlpha, (v.y - min_y) / effectDistance.y);
                    newColor.a = (byte)((temp_x + temp_y) * 0.5f);
                }
                else if (v.y > max_y)
                {
                    temp_y = Mathf.Lerp(oAlpah, endAlpha, (v.y - max_y) / effectDistance.y);
                    newColor.a = (byte)((temp_x + temp_y) * 0.5f);
                }
                else
                {
                    newColor.a = (byte)temp_x;
                }
            }
            else
            {
                // Horizontally inside the box only the vertical fade applies; a vertex inside on
                // both axes keeps temp_y at the full color alpha.
                if (v.y < min_y)
                {
                    temp_y = Mathf.Lerp(oAlpah, endAlpha, (v.y - min_y) / effectDistance.y);
                }
                else if (v.y > max_y)
                {
                    temp_y = Mathf.Lerp(oAlpah, endAlpha, (v.y - max_y) / effectDistance.y);
                }
                newColor.a = (byte)temp_y;
            }

            if (m_BlendOriginAlpha)
            {
                // verts[i] still holds the unmodified source vertex here because the write-back
                // comes after. For example, shadow alpha 128 with source alpha 127 gives 128 * 127
                // / 255 = 63.75, truncated to 63.
                newColor.a = (byte)((float)newColor.a * (float)verts[i].color.a / 255);
            }

            vt.color = newColor;

            verts[i] = vt;
        }
    }

    protected void ApplyShadow(List<UIVertex> verts, Color32 color, int endAlpha, int start, int end, float x, float y)
    {
        ApplyShadowZeroAlloc(verts, color, endAlpha, start, end, x, y);
    }
    #endregion

    #region Override Functions
    public override void ModifyVerticesWrapper(List<UIVertex> verts)
    {
        // The range ends at the original Count, so vertices appended during the loop are not
        // shadowed again; effectColor is converted to Color32 for the call.
        ApplyShadow(verts, effectColor, m_EffectEndAlpha, 0, verts.Count, effectDistance.x, effectDistance.y);
    }
    #endregion
}
