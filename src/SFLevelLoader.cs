using System.Collections;
using UnityEngine;

/// <summary>
/// Loads scenes in the background with a progress bar, kept across scenes; a later copy destroys
/// itself.
/// </summary>
public class SFLevelLoader : MonoBehaviour
{
    public static SFLevelLoader Instance;

    public SFProgressBar ProgressBar;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadLevel(string levelName)
    {
        // A level may be left with time stopped; the new scene starts at normal time.
        Time.timeScale = 1;
        StartCoroutine(Load(levelName));
    }

    private IEnumerator Load(string levelName)
    {
        ProgressBar.gameObject.SetActive(true);
        ProgressBar.SetProgress(0);
        AsyncOperation operation = Application.LoadLevelAsync(levelName);
        while (!operation.isDone)
        {
            ProgressBar.SetProgress((int)(operation.progress * 1000));
            yield return null;
        }
        ProgressBar.SetProgress(1000);
        ProgressBar.gameObject.SetActive(false);
    }
}
