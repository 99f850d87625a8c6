/*
 * Converts the rect's world corners to a screen-space Rect through Camera.main, using corner 0
 * (bottom-left) as the origin and corner 2 (top-right) to get the size.
 */
using UnityEngine;

public static class RectTransformUtils
{
    public static Rect GetWorldRect(this RectTransform rt)
    {
        var corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        var bottomLeft = Camera.main.WorldToScreenPoint(corners[0]);
        var topRight = Camera.main.WorldToScreenPoint(corners[2]);
        return new Rect(bottomLeft, topRight - bottomLeft);
    }
}
