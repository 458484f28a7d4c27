/*
 * Central player for game sounds, reached through the SingletonMono instance; playSound picks an
 * AudioSource by name unless sound is switched off in the saved settings.
 */
using UnityEngine;

public class SoundManager : SingletonMono<SoundManager>
{
    public AudioSource btnSound;
    public AudioSource walkSound;
    public AudioSource bgm;
    public AudioSource successSound;
    public AudioSource failSound;
    public AudioSource shootSound;
    public AudioSource hitSound;
    
    void Start()
    {
        
    }

    public void playSound(string name)
    {
        if (DataManager.GetInstance().save.enableSound == 0)
        {
            return;
        }
        // Names other than these three do nothing.
        switch (name)
        {
            case "bgm":
                bgm.Play();
                break;
            case "shoot":
                shootSound.Play();
                break;
            case "hit":
                hitSound.Play();
                break;
        }
    }
}
