/*
 * Gives static, lazily cached access to the SpriteHolderScript on the Resources prefab at
 * Textures/SpriteHolder. The prefab and its component are fetched on first use and reused by later
 * calls.
 */
using UnityEngine;

public class SpriteManager
{
    static GameObject spriteGameObject;
    static SpriteHolderScript spriteHolder;

    public static Sprite GetSprite(string spriteName)
    {
        if (spriteGameObject == null)
        {
            spriteGameObject = Resources.Load<GameObject>("Textures/SpriteHolder");
        }

        if (spriteHolder == null)
        {
            spriteHolder = spriteGameObject.GetComponent<SpriteHolderScript>();
        }
        return spriteHolder.GetSprite(spriteName);
    }
}
