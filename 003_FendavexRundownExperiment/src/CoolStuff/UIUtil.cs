/*
 * Creates a named child GameObject with a RectTransform under a parent and sets its anchors,
 * pivot, position, rotation, scale and z depth in one call. Instantiate picks a layout by UIAlign.
 * The MiddleCenter and BottomRight paths place the rect by anchored position and size. The
 * StretchStretch path reads the same arguments as edge insets from the anchor box.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fendavex.RundownExperiment.CoolStuff;

internal static class UIUtil
{
    public static GameObject Instantiate(GameObject parent, UIAlign align, Vector3 pos, Vector2 size, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector3 rotation, Vector3 scale, string name = "GameObject")
    {
        // For StretchStretch, pos.x and pos.y become the left and top insets and size.x and size.y
        // the right and bottom insets; any other UIAlign value gets null.
        switch (align)
        {
            case UIAlign.StretchStretch:
                return Instantiate_StretchStretch(parent, pos.x, pos.y, pos.z, size.x, size.y, anchorMin, anchorMax, pivot, rotation, scale, name);
            case UIAlign.MiddleCenter:
                return Instantiate_MiddleCenter(parent, pos.x, pos.y, pos.z, size.x, size.y, anchorMin, anchorMax, pivot, rotation, scale, name);
            case UIAlign.BottomRight:
                return Instantiate_BottomRight(parent, pos.x, pos.y, pos.z, size.x, size.y, anchorMin, anchorMax, pivot, rotation, scale, name);
        }

        return null;
    }

    /// <summary>
    /// Places the rect's pivot at pos relative to the anchors, with size as sizeDelta; the result
    /// depends entirely on the anchors and pivot passed in, as the body matches
    /// Instantiate_MiddleCenter.
    /// </summary>
    private static GameObject Instantiate_BottomRight(GameObject parent, float posX, float posY, float posZ, float width, float height, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector3 rotation, Vector3 scale, string name = "GameObject")
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent.transform;
        
        // A new GameObject has a plain Transform, so this finds nothing, and AddComponent replaces
        // the Transform with a RectTransform.
        var rect = gameObject.GetComponent<RectTransform>();
        if(rect == null) rect = gameObject.AddComponent<RectTransform>();

        rect.anchorMin = anchorMin;
        rect.anchorMax = anchorMax;

        var size = new Vector2(width, height);
        var pos = new Vector2(posX, posY);
        
        rect.sizeDelta = size;
        rect.pivot = pivot;
        rect.anchoredPosition = pos;
        rect.localRotation = Quaternion.Euler(rotation);
        rect.localScale = scale;

        // anchoredPosition sets only x and y, so depth is applied afterwards through
        // localPosition.
        var position = rect.localPosition;
        position.z = posZ;
        rect.localPosition = position;
        
        return gameObject;
    }

    private static GameObject Instantiate_MiddleCenter(GameObject parent, float posX, float posY, float posZ, float width, float height, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector3 rotation, Vector3 scale, string name = "GameObject")
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent.transform;
        
        var rect = gameObject.GetComponent<RectTransform>();
        if(rect == null) rect = gameObject.AddComponent<RectTransform>();

        rect.anchorMin = anchorMin;
        rect.anchorMax = anchorMax;

        var size = new Vector2(width, height);
        var pos = new Vector2(posX, posY);
        
        rect.sizeDelta = size;
        rect.pivot = pivot;
        rect.anchoredPosition = pos;
        rect.localRotation = Quaternion.Euler(rotation);
        rect.localScale = scale;

        var position = rect.localPosition;
        position.z = posZ;
        rect.localPosition = position;
        
        return gameObject;
    }

    private static GameObject Instantiate_StretchStretch(GameObject parent, float left, float top, float posZ, float right, float bottom, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector3 rotation, Vector3 scale, string name = "GameObject")
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent.transform;
        
        var rect = gameObject.GetComponent<RectTransform>();
        if(rect == null) rect = gameObject.AddComponent<RectTransform>();

        rect.anchorMin = anchorMin;
        rect.anchorMax = anchorMax;
        
        // With left 10, top 20, right 30 and bottom 40 this gives sizeDelta (-40, -60) and
        // anchoredPosition (-10, 10).
        var sizeDelta = new Vector2(-(left + right), -(top + bottom));
        var anchoredPosition = new Vector2((left - right) / 2, (bottom - top) / 2);

        rect.pivot = pivot;
        rect.anchoredPosition = anchoredPosition;
        rect.sizeDelta = sizeDelta;
        rect.localRotation = Quaternion.Euler(rotation);
        rect.localScale = scale;
        
        var position = rect.localPosition;
        position.z = posZ;
        rect.localPosition = position;

        
        // The offsets set the final edges inset from the anchor box, with left and bottom positive
        // and right and top negated. IntroManager passes all zeros with anchors (0,0) to (1,1), so
        // its rect fills the parent.
        rect.offsetMin = new Vector2(left, bottom);
        rect.offsetMax = new Vector2(-right, -top);
        
        return gameObject;
    }
}
