using System;
using UnityEngine;

/// <summary>
/// Scrolls its object away from its original local position, by up to size on each axis: x either
/// way, y from the minimum up to size.y.
/// </summary>
[System.Serializable]
public class MUI_Scroll : MonoBehaviour
{
    public Vector2 size;

    float minY;
    Vector3 orgPos;

    public void Awake()
    {
        orgPos = transform.localPosition;
    }

    public void SetSize(Vector2 newSize)
    {
        size = newSize;
    }

    public void SetSizeMinY(float y)
    {
        minY = y;
    }

    public void ResetOrgPos(Vector3 localPos)
    {
        orgPos = localPos;
    }

    public void ResetScroll()
    {
        transform.localPosition = orgPos;
    }

    public void Clamp()
    {
        Vector3 p = transform.localPosition;
        p.x = Math.Clamp(p.x, orgPos.x - size.x, orgPos.x + size.x);
        p.y = Math.Clamp(p.y, orgPos.y + minY, orgPos.y + Math.Max(size.y, minY));
        transform.localPosition = p;
    }
}
