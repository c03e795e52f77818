/*
 * Sets up and starts a one-shot flash effect. It gives every tween in the group the same duration,
 * sets the start size of scale tweens, tints the sprites, moves the effect to a world position,
 * then restarts the group from its first frame.
 */
using System.Linq;
using ArrayExtension;
using UnityEngine;

namespace Gui.Mono
{
    public class GuiFlashController : MonoBehaviour
    {
        public TweenAnimationGroup AnimationGroup;
        public UISprite[] ColorizedSprites;
        public UISprite LightColorSprite;

        public void Play(float time, float startSize, Color mainColor, Vector3 position)
        {
            AnimationGroup.TweenerInfos.ForEach(t =>
            {
                t.Tweener.duration = time;
                // Only scale tweens receive the start size, as a uniform scale; other tween types
                // keep their own from value.
                if (t.Tweener is TweenScale)
                {
                    (t.Tweener as TweenScale).from = Vector3.one * startSize;
                }
            });
            ColorizedSprites.ForEach(s => { s.color = mainColor; });
            // The light sprite gets the colour halfway to white. For example, pure red (1, 0, 0)
            // becomes (1, 0.5, 0.5) with alpha unchanged.
            LightColorSprite.color = Color.Lerp(mainColor, Color.white, 0.5f);
            transform.position = position;
            // The group is rewound before Play so a repeated call starts the flash over instead of
            // resuming.
            AnimationGroup.ResetToBeginning();
            AnimationGroup.Play();
        }
    }
}
