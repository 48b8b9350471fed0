/*
 * Holds the map's border rectangle in world units and measures the main orthographic camera's view
 * against it. The view's half-height is orthographicSize, and its half-width is that times the
 * screen's width-to-height ratio. The Locked checks report when the view crosses a border, while
 * the RespectBorders methods shrink a wanted size and shift a wanted center so the view fits
 * inside.
 */
using UnityEngine;

public static class LevelBorders {
    public static int LeftBorder = -14;
    public static int RightBorder = 13;
    public static int TopBorder = 10;
    public static int BottomBorder = -10;

    public static float ScreenXToY()
    {
        float x = Camera.main.pixelWidth;
        float y = Camera.main.pixelHeight;
        return x / y;
    }

    public static float LeftCameraBound()
    {
        return Camera.main.transform.position.x - Camera.main.orthographicSize * ScreenXToY(); ;
    }

    public static float RightCameraBound()
    {
        return Camera.main.transform.position.x + Camera.main.orthographicSize * ScreenXToY(); ;
    }

    public static float TopCameraBound()
    {
        return Camera.main.transform.position.y + Camera.main.orthographicSize;
    }

    public static float BottomCameraBound()
    {
        return Camera.main.transform.position.y - Camera.main.orthographicSize;
    }

    public static bool LeftLocked()
    {
        // Each Locked check compares one edge of the current view with its border and is true once
        // the view reaches past it.
        return LeftCameraBound() < LeftBorder;
    }

    public static bool RightLocked()
    {
        return RightCameraBound() > RightBorder;
    }

    public static bool TopLocked()
    {
        return TopCameraBound() > TopBorder;
    }

    public static bool BottomLocked()
    {
        return BottomCameraBound() < BottomBorder;
    }

    /// <summary>
    /// Shrinks the size so the view fits the map. When both checks trigger, the smaller size wins,
    /// so the view fits both ways.
    /// </summary>
    public static float RespectBordersSize(float WannabeSize)
    {
        float currentSize = WannabeSize;
        float currentWideSize = WannabeSize * ScreenXToY();
        float currentTallSize = WannabeSize;

        // The map is 27 units wide and 20 tall. On a 16:9 screen with size 10 the view is about
        // 35.6 wide, so size becomes 13.5 / 1.78 ≈ 7.6; the height check needs more than 20 and
        // does not fire.
        if (currentWideSize * 2 > RightBorder - LeftBorder) 
        {
            currentSize = (RightBorder - LeftBorder) * 0.5f / ScreenXToY();
        }
        if (currentTallSize * 2 > TopBorder - BottomBorder) 
        {
            currentSize = Mathf.Min(currentSize, (TopBorder - BottomBorder) * 0.5f);
        }
        
        return currentSize;
    }

    public static Vector3 RespectBordersPos(Vector3 WannabePos, float WannabeSize)
    {
        Vector3 currentPos = WannabePos;
        Vector3 fixedPos = WannabePos;
        float currentWideSize = WannabeSize * ScreenXToY();
        float currentTallSize = WannabeSize;
        
        // If the view is larger than the map, both opposite checks fire, and the later left and
        // bottom checks set the result.
        if (WannabePos.x + currentWideSize > RightBorder) 
        {
            fixedPos.x = RightBorder - currentWideSize;
        }
        if (WannabePos.x - currentWideSize < LeftBorder)
        {
            fixedPos.x = LeftBorder + currentWideSize;
        }
        if (WannabePos.y + currentTallSize > TopBorder) 
        {
            fixedPos.y = TopBorder - currentTallSize;
        }
        if (WannabePos.y - currentTallSize < BottomBorder)
        {
            fixedPos.y = BottomBorder + currentTallSize;
        }

        currentPos = fixedPos;
        return currentPos;
    }

    
}
