using System.Collections.Generic;
using UnityEngine;

// Keeps the overmap fog-of-war render texture: reset for a new or loaded game, saved and restored
// around the options window. The render texture (SpriteHolder.fogOfWarRenderTexture) is an asset,
// so what the fog camera revealed stays in it from one overmap visit to the next; the options
// window can rebuild render textures (a new resolution), so it is copied out before and put back
// after.
public static class FogOfWarRenderTextureSave {

    private static Texture2D savedTexture;

    // A new or loaded game starts with the whole map under fog.
    public static void Init() {
        savedTexture = null;
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = SpriteHolder.instance.fogOfWarRenderTexture;
        GL.Clear(true, true, Color.black);
        RenderTexture.active = previous;
    }

    public static void Save() {
        RenderTexture renderTexture = SpriteHolder.instance.fogOfWarRenderTexture;
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTexture;
        savedTexture = new Texture2D(renderTexture.width, renderTexture.height);
        savedTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        savedTexture.Apply();
        RenderTexture.active = previous;
    }

    public static void Load() {
        if (savedTexture == null) return;
        Graphics.Blit(savedTexture, SpriteHolder.instance.fogOfWarRenderTexture);
    }
}
