/*
 * Packs the card textures named by the caller into one runtime NGUI atlas and keeps it alive
 * across scenes. GenerateAtlas removes duplicate names and hashes the set, and returns at once
 * when the hash matches the current atlas. Otherwise it can destroy the atlases kept earlier or
 * move the current one onto the others list. It then loads each texture, packs them into one
 * texture and gives Current a new material and sprite list. RefreshSprites marks each UISprite
 * that uses Current as changed so it redraws.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public class AtlasCache : MonoBehaviour
{
    public Shader shader;

    public int maxSize = 2048;
    /// <summary>
    /// Gap in pixels that PackTextures leaves between packed images.
    /// </summary>
    private int padding = 2;
    public UIAtlas Current { get; private set; }
    /// <summary>
    /// Hash of the name set that Current was built from; a matching request skips regeneration.
    /// </summary>
    private int currentHash;

    /// <summary>
    /// Atlases moved aside by pushAtlas; they stay alive until a call with clear destroys their
    /// texture, material and component.
    /// </summary>
    private List<UIAtlas> others = new List<UIAtlas>();

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        Current = gameObject.AddComponent<UIAtlas>();
    }

    public bool GenerateAtlas(IEnumerable<string> eImageNames, bool clear = true, bool pushAtlas = false)
    {
        var sw = new Stopwatch();
        sw.Start();

        // Distinct matters for the hash below: XOR-ing the same name twice would cancel it out, so
        // a duplicate would make different sets look alike.
        var imageNames = eImageNames.Distinct().ToArray();
        var hash = HashImageNames(imageNames);

        Helper.Log("Atlas generation request: " + hash);

        if (Current != null && hash == currentHash)
        {
            Helper.Log("Atlas already cached.");
            return true;
        }

        if (clear)
        {
            foreach (var otherAtlas in others)
            {
                UnityEngine.Object.Destroy(otherAtlas.texture);
                UnityEngine.Object.Destroy(otherAtlas.spriteMaterial);
                UnityEngine.Object.Destroy(otherAtlas);
            }

            others.Clear();
            ClearCurrentAtlas();
        }

        // Only an atlas that already has a texture is pushed aside; a fresh UIAtlas component then
        // takes its place as Current.
        if (pushAtlas && Current.texture != null)
        {
            others.Add(Current);
            Current = gameObject.AddComponent<UIAtlas>();
        }

        var count = imageNames.Length;
        var loadedTextures = new Texture2D[count];
        for (int i = 0; i < count; i++)
        {
            var texture = ResourceManager.LoadCardTexture("Cards/" + imageNames[i]);

            if (texture == null)
            {
                UnityEngine.Debug.LogError("Failed to load texture '" + imageNames[i] + "'");
            }

            // A failed load leaves a null entry in the array, and that entry is still handed to
            // PackTextures with the others.
            loadedTextures[i] = texture;
        }

        var atlas = new Texture2D(0, 0, TextureFormat.ARGB32, true);
        // PackTextures returns one UV rect per input, in input order, which lets the sprite loop
        // index packingResult with the same i as imageNames.
        var packingResult = atlas.PackTextures(loadedTextures, padding, maxSize);
        if (packingResult == null)
        {
            UnityEngine.Debug.LogError("Texture packing failed. Are the textures readable?");
            return false;
        }

        var sprites = new List<UISpriteData>(count);
        for (int i = 0; i < count; i++)
        {
            var sprite = new UISpriteData();
            sprite.name = imageNames[i];

            var pixels = NGUIMath.ConvertToPixels(packingResult[i], atlas.width, atlas.height, true);
            sprite.SetRect((int)pixels.x, (int)pixels.y, (int)pixels.width, (int)pixels.height);
            sprites.Add(sprite);
        }

        var material = new Material(shader);
        material.mainTexture = atlas;

        // The hash is stored only after packing succeeds, so a failed attempt is tried again on
        // the next request.
        currentHash = hash;
        Current.spriteMaterial = material;
        Current.spriteList = sprites;

        sw.Stop();

        Helper.Log("Took: " + sw.ElapsedMilliseconds + "ms to generate atlas for " + count + " textures.");
        return true;
    }

    public void RefreshSprites()
    {
        var sprites = FindObjectsOfType<UISprite>().Where(sprite => sprite.atlas == Current);

        foreach (var sprite in sprites)
        {
            sprite.MarkAsChanged();
        }
    }

    /* Helper functions */

    int HashImageNames(string[] names)
    {
        // XOR of the name hashes does not depend on order, so the same set of names in any order
        // maps to the same cached atlas.
        int hash = 254247022;

        foreach (var name in names)
        {
            hash ^= name.GetHashCode();
        }

        return hash;
    }

    /// <summary>
    /// Frees the current texture and material and empties the sprite list, but keeps the UIAtlas
    /// component so that Current stays non-null for reuse.
    /// </summary>
    public void ClearCurrentAtlas()
    {
        Destroy(Current.texture);
        Destroy(Current.spriteMaterial);
        Current.spriteMaterial = null;
        Current.spriteList = null;
    }
}
