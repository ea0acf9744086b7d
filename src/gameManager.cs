using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class gameManager : MonoBehaviour
{
    public Text timeText;
    public GameObject card;
    /// <summary>
    /// Assigned in Awake, which runs before Start, so cards and the audio manager can reach it.
    /// </summary>
    public static gameManager I;
    public GameObject firstcard;
    public GameObject secondcard;
    public GameObject endBtn;


    public float time;

    public GameObject teamName1;
    public GameObject teamName2;
    public GameObject teamName3;
    public GameObject teamName4;
    public GameObject teamName5;
    public GameObject teamName6;
    public GameObject fail;

    public AudioSource audioSource;

    public AudioClip match;

    public AudioClip fail_sound;

    /// <summary>
    /// Timer value when the current first card opened; Update closes that card after more than five
    /// seconds without a second pick.
    /// </summary>
    public float firstcardtime;
    // The cards not matched yet; matched ones still count in "cards" until they are destroyed.
    public int cardsLeft;
    void Start()
    {

        // Each level builds two of every face number, shuffles them, and lays them out on a grid
        // whose row count is the divisor in the x and y formulas.
        if(difficulty.difficulty_level == 0)
        {
            int[] array = { 0, 0, 1, 1, 2, 2, 3, 3 };

            array = ShuffleArray<int>(array);

            for (int i = 0; i < array.Length; i++)
            {
                GameObject go = Instantiate(this.card);
                go.transform.parent = GameObject.Find("cards").transform;

                // Easy is 4 columns by 2 rows at 1.4 spacing, using integer division: i = 5 gives
                // x = 2*1.4 - 2.1 = 0.7 and y = 1*1.4 - 2 = -0.6.
                float x = i / 2 * 1.4f - 2.1f;
                float y = i % 2 * 1.4f - 2f;

                go.transform.position = new Vector3(x, y ,0);

                // The face sprite is loaded from Resources by the number's text, so sprite names
                // equal the numbers that isMatched compares.
                go.transform.Find("front").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(array[i].ToString());
            }
        }
        else if(difficulty.difficulty_level == 1)
        {
            int[] array = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5 };

            array = ShuffleArray<int>(array);

            for (int i = 0; i < array.Length; i++)
            {
                GameObject go = Instantiate(this.card);
                go.transform.parent = GameObject.Find("cards").transform;

                // Normal is 4 columns of 3: i = 7 gives x = 2*1.4 - 2.1 = 0.7 and y = 1*1.4 - 2 =
                // -0.6.
                float x = i / 3 * 1.4f - 2.1f;
                float y = i % 3 * 1.4f - 2f;
                go.transform.position = new Vector3(x, y, 0);

                go.transform.Find("front").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(array[i].ToString());
            }
        }
        else if(difficulty.difficulty_level == 2)
        {
            int[] array = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7 };

            array = ShuffleArray<int>(array);

            for (int i = 0; i < array.Length; i++)
            {
                GameObject go = Instantiate(this.card);
                go.transform.parent = GameObject.Find("cards").transform;

                float x = i / 4 * 1.4f - 2.1f;
                // Hard is 4 by 4; the -3.4 offset puts the rows at -3.4, -2.0, -0.6 and 0.8.
                float y = i % 4 * 1.4f - 3.4f;

                go.transform.position = new Vector3(x, y, 0);

                go.transform.Find("front").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(array[i].ToString());
            }
        }

        cardsLeft = GameObject.Find("cards").transform.childCount;

        // Restores normal speed, because an ended round leaves timeScale at 0 and that global
        // setting outlasts the scene reload.
        Time.timeScale = 1;

    }

    void Update()
    {
        time += Time.deltaTime;
        timeText.text = time.ToString("N2");

        // Timeout ends the round with a score of 0 and only shows the saved best, never storing
        // one. Because deltaTime is 0 once timeScale is 0, time stays above 30 and this block
        // reruns each frame.
        if (time > 30)
        {
            float losetime = 0;
            int score = 0;

            countText.text = counter.ToString();
            losetimeText.text = losetime.ToString("N2");
            scoreText.text = score.ToString();
            endBtn.SetActive(true);

            if (difficulty.difficulty_level == 0)
            {
                if (PlayerPrefs.HasKey("easybestScore"))
                {
                    bestText.text = PlayerPrefs.GetInt("easybestScore").ToString();
                }
                else
                {
                    bestText.text = 0.ToString();
                }
            }

            else if (difficulty.difficulty_level == 1)
            {
                if (PlayerPrefs.HasKey("normalbestScore"))
                {
                    bestText.text = PlayerPrefs.GetInt("normalbestScore").ToString();
                }
                else
                {
                    bestText.text = 0.ToString();
                }
            }

            else if (difficulty.difficulty_level == 2)
            {
                if (PlayerPrefs.HasKey("hardbestScore"))
                {
                    bestText.text = PlayerPrefs.GetInt("hardbestScore").ToString();
                }
                else
                {
                    bestText.text = 0.ToString();
                }
            }
            Time.timeScale = 0;
        }
        // A lone first card open more than five timer seconds is closed and released, so the next
        // card opened becomes a new first pick.
        if (time - firstcardtime > 5 && secondcard == null && firstcard != null)
        {
            firstcard.GetComponent<card>().closeCard();
            firstcard = null;
            firstcardtime = time;
        }
    }

    private void Awake()
    {
        I = this;   
    }

    public Text countText;
    public Text scoreText;
    public Text losetimeText;
    public Text bestText;
    public int counter;

    /// <summary>
    /// Called by the second opened card, so both picks are set on entry; it clears both at the end
    /// whether or not they matched.
    /// </summary>
    public void isMatched()
    {
        counter++;
        string firstCardImage = firstcard.transform.Find("front").GetComponent<SpriteRenderer>().sprite.name;
        string secondCardImage = secondcard.transform.Find("front").GetComponent<SpriteRenderer>().sprite.name;

        // Faces match when their sprite names match, and those names are the numbers set in Start.
        if (firstCardImage == secondCardImage)
        {
            teamName1.SetActive(false);
            teamName2.SetActive(false);
            teamName3.SetActive(false);
            teamName4.SetActive(false);
            teamName5.SetActive(false);
            teamName6.SetActive(false);
            fail.SetActive(false);
            audioSource.PlayOneShot(match);

            // Faces 0 to 5 each show one team label; faces 6 and 7, found only on hard, show none.
            if (firstCardImage == "0")
            {
                teamName1.SetActive(true);
            }
            else if (firstCardImage == "1")
            {
                teamName2.SetActive(true);
            }
            else if (firstCardImage == "2")
            {
                teamName3.SetActive(true);
            }
            else if (firstCardImage == "3")
            {
                teamName4.SetActive(true);
            }
            else if (firstCardImage == "4")
            {
                teamName5.SetActive(true);
            }
            else if (firstCardImage == "5")
            {
                teamName6.SetActive(true);
            }
            firstcard.GetComponent<card>().destroyCard();
            secondcard.GetComponent<card>().destroyCard();
            cardsLeft -= 2;

            // Matched cards are destroyed only after 0.5 seconds, so the clear is told by the cards
            // left to match, not by the children of "cards".
            if (cardsLeft == 0)
            {

                // Example: clearing at time 20.5 after 10 tries gives losetime 9.5 and score 950 -
                // 10 = 940; Convert.ToInt32 rounds the float to the nearest integer.
                float losetime = 30 - time;
                int score = System.Convert.ToInt32(losetime * 100 - counter);

                countText.text = counter.ToString();
                losetimeText.text = losetime.ToString("N2");
                scoreText.text = score.ToString();
                endBtn.SetActive(true);

                // Keeps the higher of the stored and new score, and a first clear creates the key
                // that difficulty.normal or difficulty.hard checks to unlock the next level.
                if (difficulty.difficulty_level == 0)
                {
                    if (PlayerPrefs.HasKey("easybestScore"))
                    {
                        if (PlayerPrefs.GetInt("easybestScore") < score)
                        {
                            PlayerPrefs.SetInt("easybestScore", score);
                        }
                    }
                    else
                    {
                        PlayerPrefs.SetInt("easybestScore", score);
                    }
                    bestText.text = PlayerPrefs.GetInt("easybestScore").ToString();
                }



                else if (difficulty.difficulty_level == 1)
                {
                    if (PlayerPrefs.HasKey("normalbestScore"))
                    {
                        if (PlayerPrefs.GetInt("normalbestScore") < score)
                        {
                            PlayerPrefs.SetInt("normalbestScore", score);
                        }
                    }
                    else
                    {
                        PlayerPrefs.SetInt("normalbestScore", score);
                    }
                    bestText.text = PlayerPrefs.GetInt("normalbestScore").ToString();
                }



                else if (difficulty.difficulty_level == 2)
                {
                    if (PlayerPrefs.HasKey("hardbestScore"))
                    {
                        if (PlayerPrefs.GetInt("hardbestScore") < score)
                        {
                            PlayerPrefs.SetInt("hardbestScore", score);
                        }
                    }
                    else
                    {
                        PlayerPrefs.SetInt("hardbestScore", score);
                    }

                    bestText.text = PlayerPrefs.GetInt("hardbestScore").ToString();
                }

                // Freezing time stops the timer below 30, so the timeout branch in Update cannot
                // fire after a clear.
                Time.timeScale = 0;

            }
        }
        else
        {
            teamName1.SetActive(false);
            teamName2.SetActive(false);
            teamName3.SetActive(false);
            teamName4.SetActive(false);
            teamName5.SetActive(false);
            teamName6.SetActive(false);
            fail.SetActive(true);
            audioSource.PlayOneShot(fail_sound);
            // Mismatch penalty: a wrong pick at 28 s pushes time to 31, and Update ends the round
            // on the next frame.
            time = time + 3;
            firstcard.GetComponent<card>().closeCard();
            secondcard.GetComponent<card>().closeCard();
        }

        // Clearing both picks lets the next opened card start a new pair while the old cards still
        // wait on their delays.
        firstcard = null;
        secondcard = null;
    }

    /// <summary>
    /// Shuffles in place by swapping each position with a random one at or after it, then returns
    /// the same array.
    /// </summary>
    public static T[] ShuffleArray<T>(T[] array)
    {
        System.Random random = new System.Random();

        for (int i = 0; i < (array.Length - 1); i++)
        { 
            // The upper bound is exclusive, so r runs from i to the last index; the loop stops one
            // early because the last slot has only itself left.
            int r = random.Next(i, array.Length);
            T tmp = array[r];
            array[r] = array[i];
            array[i] = tmp;
        }

        return array;
    }
}
