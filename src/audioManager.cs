/*
 * Plays the background clip at scene start and raises its pitch to 1.2 once the round timer passes
 * 15 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class audioManager : MonoBehaviour
{

    public AudioSource audioSource;

    public AudioClip bgmusic;

    void Start()
    {
        audioSource.clip = bgmusic;
        audioSource.Play();
    }

    void Update()
    {
        if (gameManager.I.time > 15)
        {
            GetComponent<AudioSource>().pitch = 1.2f;
        }
    }

}
