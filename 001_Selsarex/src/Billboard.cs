/*
 * Turns the object toward the main camera each frame and, when blinkSpeedf is positive, toggles
 * its SpriteRenderer at intervals counted in sixtieths of a second of fixed time.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    [SerializeField]
    private int blinkSpeedf;
    [SerializeField]
    private int BlinkSpeedf { get { return blinkSpeedf; }set { blinkSpeedf = value; } }

    private int blinkTime;

    SpriteRenderer spriteRenderer;

    private void Start()
    {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        if (Camera.main == null) return;

        // The up hint is -Vector3.up, so the object's up axis is aligned downward while facing the
        // camera.
        transform.LookAt(Camera.main.transform.position, -Vector3.up);
        HandleBlinking();
    }

    void HandleBlinking()
    {
        // A zero or negative speed turns blinking off and forces the sprite visible so it is never
        // left hidden.
        if (blinkSpeedf <= 0)
        {
            if (!spriteRenderer.enabled)
            {
                spriteRenderer.enabled = true;
            }
            
            return;
        }

        // fixedTime * 60 counts 1/60 s ticks; blinkTime starts at 0, so the first call toggles at
        // once, and with blinkSpeedf 30 the sprite then toggles every half second.
        if (Time.fixedTime * 60 >= blinkTime)
        {
            blinkTime = (int)(Time.fixedTime * 60) + blinkSpeedf;

            if (spriteRenderer.enabled)
            {
                spriteRenderer.enabled = false;
            }
            else
            {
                spriteRenderer.enabled = true;
            }
        }
    }
}
