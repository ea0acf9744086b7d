/*
 * Loads StartScene when retryGame is called, so a finished round can be restarted.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class endText : MonoBehaviour
{

    void Start()
    {
     
    }

    void Update()
    {
      
    }

    public void retryGame()
    {
        SceneManager.LoadScene("StartScene");
    }

}
