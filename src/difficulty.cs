/*
 * Sets the shared difficulty level and loads MainScene, unlocking normal only once an easy best
 * score is saved and hard only once a normal one is; otherwise it shows isClear.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class difficulty : MonoBehaviour
{
    /// <summary>
    /// Static, so the choice outlasts the scene load and gameManager can read it.
    /// </summary>
    public static int difficulty_level = 1;

    public GameObject isClear;
    public void easy()
    {
        difficulty_level = 0;
        SceneManager.LoadScene("MainScene");
    }

    public void normal()
    {
        if (PlayerPrefs.HasKey("easybestScore"))
        {
            difficulty_level = 1;
            SceneManager.LoadScene("MainScene");
        }
        else
        {
            isClear.SetActive(true);
        }

    }

    public void hard()
    {
        if (PlayerPrefs.HasKey("normalbestScore"))
        {
            difficulty_level = 2;
            SceneManager.LoadScene("MainScene");
        }
        else
        {
            isClear.SetActive(true);
        }
    }

    public void Reset()
    {
        PlayerPrefs.DeleteAll();
    }
}
