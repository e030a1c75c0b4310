/*
 * Runs the main menu: shows and frees the cursor at start, and blocks level loading until a
 * PlayerPrefs flag records that the controls were viewed.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public GameObject mustViewControls;

    void Start()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// On the first load the controls panel opens instead. The load only goes ahead after
    /// ViewedControls has stored the flag.
    /// </summary>
    public void LoadLevel(string levelName) 
    {
        if(PlayerPrefs.GetInt("viewed_controls", 0) == 0) 
        {
            mustViewControls.SetActive(true);
            return;
        } 
        Application.LoadLevel(levelName);
    }

    public void ViewedControls() 
    {
        PlayerPrefs.SetInt("viewed_controls", 1);
    }

    public void Quit() 
    {
        Application.Quit();
    }
}
