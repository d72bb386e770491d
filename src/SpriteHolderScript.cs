/*
 * Looks up a sprite by exact name in a serialized array, skipping null slots. The first match
 * wins, and null is returned when nothing matches.
 */
using UnityEngine;

public class SpriteHolderScript : MonoBehaviour
{
    public Sprite[] Sprites;

    public Sprite GetSprite(string spriteName)
    {
        for (int i = 0; i < Sprites.Length; i++)
        {
            Sprite sprite = Sprites[i];

            if (sprite == null) { continue; }

            if (sprite.name == spriteName)
            {
                return sprite;
            }
        }

        return null;
    }
}
