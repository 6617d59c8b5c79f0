using UnityEngine;

public class ForceAnimation : MonoBehaviour {
    public int Frames;
    public int FrameRate;
    public string SpriteDefaultName;

    bool IsPlay;

    Sprite[] Sprites;
    float StartTime;
    float PlayTime;
    SpriteRenderer AnimSprite;

	// Use this for initialization
	void Start ()
    {
        // Frames must be at least 1, since slot 0 is filled from the current sprite.
        Sprites = new Sprite[Frames];

        //Save each sprite for animate
        AnimSprite = GetComponent<SpriteRenderer>();
        
        //The first is actually the present sprite
        Sprites[0] = AnimSprite.sprite;

        //Then we get the sprite from ResourceManager for the rest
        for (int i = 1; i < Frames; i ++)
        {
           // Further frames load from Resources as the base name plus the index, such as "Name1",
           // "Name2".
           Sprites[i] = Resources.Load<Sprite>(SpriteDefaultName + i);
        }
    }

    // Update is called once per frame
    void Update()
    { 
        //Calculate the total animation time
        PlayTime = Time.realtimeSinceStartup - StartTime;

        if (IsPlay)
        {
            Debug.Log("PlayTime " + PlayTime);
            Debug.Log("1 " + (1f / ((float)FrameRate)));
            Debug.Log("2 " + (PlayTime / ((1f / ((float)FrameRate)))));
            Debug.Log("3 " + Mathf.Round(PlayTime / ((1f / ((float)FrameRate)))));
            //Select the sprite
            int actualFrame = ((int)Mathf.Round(PlayTime / ((1f / ((float)FrameRate))))) % Frames;
            Debug.Log("Frame " + actualFrame + "/" + Sprites.Length);

            AnimSprite.sprite = Sprites[actualFrame];
        }
    }

    public void Play()
    {
        IsPlay = true;

        //Start counting time
        StartTime = Time.realtimeSinceStartup;
        PlayTime = 0f;
    }

    private void Pause()
    {
        
    }
}
