using UnityEngine;
using UnityEngine.SceneManagement;

public class challengesLevelManager : MonoBehaviour
{
    public GameObject loadingImage;

    private int nombreLevels;
    public GameObject[] listeBoutonsLevel;

    // Start is called before the first frame update
    void Start()
    {
        nombreLevels = listeBoutonsLevel.GetLength(0);
        // The Level1 key marks whether saved progress exists; without it, all flags are written
        // once.
        if (!PlayerPrefs.HasKey("Level" + 1))
        {
            initialiserPlayerPrefs();
        }
    }

    void initialiserPlayerPrefs()
    {
        // The first three levels start unlocked and every other level starts locked, up to the
        // number of level buttons.
        for (int i = 0; i < 3; i++)
        {
            PlayerPrefs.SetInt("Level" + (i + 1), 1);
            PlayerPrefs.SetInt("Score" + (i + 1), 0);
        }
        for (int i = 3; i < nombreLevels; i++)
        {
            PlayerPrefs.SetInt("Level" + (i + 1), 0);
            PlayerPrefs.SetInt("Score" + (i + 1), 0);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    // A level is unlocked while its flag is above 0; a win raises the next one and keeps the stars
    // (1 to 3) under the same name.
    public void LoadLevelByName(string nomLevel)
    {
        if (PlayerPrefs.GetInt(nomLevel, 0) > 0)
        {
            afficherLoadingImage();
            SceneManager.LoadScene(nomLevel);
        }
    }

    public void afficherLoadingImage()
    {
        if (loadingImage != null)
        {
            loadingImage.SetActive(true);
        }
    }

}
