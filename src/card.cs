/*
 * Handles one card: opening shows its face and stores it in the game manager as the first or
 * second pick, and the second pick runs the match check, which then destroys or closes both cards
 * after half a second.
 */
using UnityEngine;

public class card : MonoBehaviour
{
    public Animator ani;

    public AudioClip flip;

    public AudioSource audioSource;

    void Start()
    {

    }

    void Update()
    {

    }

    public void openCard()
    {
        audioSource.PlayOneShot(flip);
        ani.SetBool("isOpen", true);
        transform.Find("front").gameObject.SetActive(true);
        transform.Find("back").gameObject.SetActive(false);
        // Nothing resets this color when closeCardInvoke shows the back again, so a card opened
        // once keeps a gray back.
        transform.Find("back").gameObject.GetComponent<SpriteRenderer>().color = Color.gray;

        if (gameManager.I.firstcard == null)
        {
            gameManager.I.firstcard = gameObject;
            gameManager.I.firstcardtime = gameManager.I.time;
        }
        else
        {
            gameManager.I.secondcard = gameObject;
            gameManager.I.isMatched();
        }

    }

    public void destroyCard()
    {
        // The 0.5 s delay keeps the face visible before the card is removed.
        Invoke("destroyCardInvoke", 0.5f);
    }

    void destroyCardInvoke()
    {
        Destroy(gameObject);
    }

    public void closeCard()
    {
        Invoke("closeCardInvoke", 0.5f);
    }

    void closeCardInvoke()
    {
        ani.SetBool("isOpen", false);
        transform.Find("back").gameObject.SetActive(true);
        transform.Find("front").gameObject.SetActive(false);
    }

}
