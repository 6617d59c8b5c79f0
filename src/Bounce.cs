/*
 * Loops an idle animation on a transform. Scale mode pulses the local scale between 0.8 and 1.2
 * times the starting x scale; Position mode bobs the local y by yOffset around the start.
 */
using UnityEngine;

public class Bounce : MonoBehaviour
{
    public enum Types
    {
        Scale,
        Position,
    }

    public Types Type;

    private float MinScale;
    private float MaxScale;
    private Vector3 StartPosition;

    private float Speed = 0.3f;
    private int Direction = 1;
    private float yOffset = 0.066f; // offset 1 single pixel on 32x32 grid
        
    void Start()
    {
        if (Type == Types.Scale)
        {
            MinScale = transform.localScale.x * 0.8f;
            MaxScale = transform.localScale.x * 1.2f;
        } else if (Type == Types.Position)
        {
            StartPosition = transform.localPosition;
        }
    }

    void Update()
    {
        if (Type == Types.Scale)
        {
            // Direction flips only after the value leaves the range, so each swing overshoots by
            // at most one frame's step.
            if (transform.localScale.x < MinScale || transform.localScale.x >= MaxScale)
            {
                Direction *= -1;
            }

            // Multiplicative step on all axes: at 60 fps each frame scales by about 1.005.
            transform.localScale *= 1 + Speed * Time.deltaTime * Direction;
        }
        else if (Type == Types.Position)
        {
            if (transform.localPosition.y < StartPosition.y - yOffset || transform.localPosition.y >= StartPosition.y + yOffset)
            {
                Direction *= -1;
            }

            // Moves 0.2 units per second, so rising from the start to the top takes about 0.33
            // seconds.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + Direction * (Speed / 1.5f) * Time.deltaTime, transform.localPosition.z);
        }
    }
}
