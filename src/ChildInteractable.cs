/*
 * Keeps every child Image of a Button tinted to match the button's interactable state. Start sets
 * the tint once: white when interactable, otherwise the button's disabled color. Update repaints
 * only when the state differs from the cached value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChildInteractable : MonoBehaviour
{
    private Button button;
    private Image[] images;
    /// <summary>
    /// Interactable state at the last repaint, so Update repaints only on a change.
    /// </summary>
    bool last;
    void Start()
    {
        button = GetComponent<Button>();
        images = GetComponentsInChildren<Image>();

        for (int i = 0; i < images.Length; i++)
        {
            if (button.interactable)
            {
                images[i].color = Color.white;
            }
            else
            {
                images[i].color = button.colors.disabledColor;
            }
        }

        last = button.interactable;
    }

    void Update()
    {
        // Skips all work on frames where interactable has not flipped since the last repaint.
        if (last != button.interactable)
        {
            for (int i = 0; i < images.Length; i++)
            {
                if (button.interactable)
                {
                    images[i].color = Color.white;
                }
                else
                {
                    images[i].color = button.colors.disabledColor;
                }
            }

            last = button.interactable;
        }
    }
}
