using UnityEngine;

// Sprite that's a duplicate of parent sprite that'll look like a hit outline
public class CharacterOutline : MonoBehaviour
{
    private SpriteRenderer Outline;
    private SpriteRenderer ParentSprite;

    private void Update()
    {
        // References are resolved on the first Update. The parent must carry a SpriteRenderer.
        if (ParentSprite == null)
        {
            ParentSprite = transform.parent.GetComponent<SpriteRenderer>();
            Outline = GetComponent<SpriteRenderer>();
        }
        // Copied every frame so the outline follows the parent's animation.
        Outline.sprite = ParentSprite.sprite;
    }
}
