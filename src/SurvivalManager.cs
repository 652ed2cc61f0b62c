/*
 * Drives survival mode as a sequence of NOMBRE_ACT timed acts on top of Spawner. ActManager shows
 * each act's banner with spawning paused, restarts the event and difficulty coroutines, lets
 * spawning run for dureeAct, then pauses and waits for a clear field. SpawnManager keeps feeding
 * the spawner a random event's settings from the act's table, and DifficultyManager raises the
 * enemy speed multiplier on a per-act schedule. When the player loses, Spawner calls
 * displayScorePanel, which reports the score and compares it with the stored best.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class SurvivalManager : MonoBehaviour
{
    public Spawner mSpawner;
    public GameObject scorePanel;
    public Text scoreText;
    public Text scoreJoueur;
    public GameObject actPanel;
    public Text actText;

    public const int NOMBRE_ACT = 10;

    [System.Serializable]
    public class EventsConfig
    {
        [System.Serializable]
        public class EventsLogic
        {
            public Spawner.EvenementEnCours e_currentEvent;
            public int dureeEvent = 20;
            public float e_minWait = 1.0f;
            public float e_maxWait = 2.0f;
            public int e_nbreSpawnSimultane = 1;
            public float e_vitesseEnnemi;
            public float e_distanceSpawnPoints = 10.0f;
            public float e_scorePerEnemy = 1.0f;
            public float e_distanceAffichageBouton = 5.0f;
        }
        public EventsLogic[] events;
        public int dureeAct = 120;
    }

    /// <summary>
    /// Indexed by act number minus one, so all NOMBRE_ACT entries need events configured.
    /// </summary>
    public EventsConfig[] EventsListByAct = new EventsConfig[NOMBRE_ACT];
    private int numeroActEnCours;
    private Coroutine currentDifficultyCoroutine;
    private Coroutine currentSpawnCoroutine;

    // Start is called before the first frame update
    void Start()
    {
        numeroActEnCours = 1;
        StartCoroutine(ActManager());
    }

    IEnumerator ActManager()
    {
        // numeroActEnCours counts from 1, so this runs acts 1 through 10.
        while (numeroActEnCours <= NOMBRE_ACT)
        {
            mSpawner.canSpawnEnemies = false;
            actText.text = "Act " + numeroActEnCours;
            actPanel.SetActive(true);
            yield return new WaitForSeconds(3);
            actPanel.SetActive(false);
            // Restarting both coroutines gives each act its own events and starts the speed
            // multiplier at 1.0.
            reinitialiserSpawnManager();
            reinitialiserDifficultyManager();
            mSpawner.canSpawnEnemies = true;
            yield return new WaitForSeconds(EventsListByAct[numeroActEnCours-1].dureeAct);
            mSpawner.canSpawnEnemies = false;
            // Waits until every spawn point is free, so the next act begins on a clear field.
            yield return StartCoroutine(mSpawner.attendreEliminationEnnemis());
            numeroActEnCours++;
            // Runs after the increment: finishing act 2 makes the number 3 and reports the first
            // achievement; deverrouillerReussite reports only for 3, 4 and 5.
            if(numeroActEnCours >= 3)
            {
                deverrouillerReussite();
            }
        }
        // The spawn coroutine reads the events of the act by its number, now past the last act.
        StopCoroutine(currentSpawnCoroutine);
        Debug.Log("Fin Act Manager");
    }

    void reinitialiserSpawnManager()
    {
        if (currentSpawnCoroutine != null)
        {
            StopCoroutine(currentSpawnCoroutine);
        }
        currentSpawnCoroutine = StartCoroutine(SpawnManager());
    }

    void reinitialiserDifficultyManager()
    {
        if (currentDifficultyCoroutine != null)
        {
            StopCoroutine(currentDifficultyCoroutine);
        }
        currentDifficultyCoroutine = StartCoroutine(DifficultyManager());
    }

    IEnumerator SpawnManager()
    {
        Debug.Log("New SpawnManager Coroutine");
        while (true)
        {
            // The integer Random.Range excludes its maximum, so the result is always a valid event
            // index of the act.
            int numeroEvent = Random.Range(0, EventsListByAct[numeroActEnCours-1].events.GetLength(0));
            mSpawner.currentEvent = EventsListByAct[numeroActEnCours - 1].events[numeroEvent].e_currentEvent;
            mSpawner.minWait = EventsListByAct[numeroActEnCours - 1].events[numeroEvent].e_minWait;
            mSpawner.maxWait = EventsListByAct[numeroActEnCours - 1].events[numeroEvent].e_maxWait;
            mSpawner.nbreSpawnSimultane = EventsListByAct[numeroActEnCours - 1].events[numeroEvent].e_nbreSpawnSimultane;
            mSpawner.vitesseEnnemi = EventsListByAct[numeroActEnCours - 1].events[numeroEvent].e_vitesseEnnemi;
            mSpawner.distanceSpawnPoints = EventsListByAct[numeroActEnCours - 1].events[numeroEvent].e_distanceSpawnPoints;
            mSpawner.distanceAffichageBouton = EventsListByAct[numeroActEnCours - 1].events[numeroEvent].e_distanceAffichageBouton;
            // Goes to nextScorePerEnemy; Spawner copies it at the start of its next spawn round.
            mSpawner.nextScorePerEnemy = EventsListByAct[numeroActEnCours - 1].events[numeroEvent].e_scorePerEnemy;

            // Holds this event for its duration; Spawner's routines read the copied fields as they
            // run.
            yield return new WaitForSeconds(EventsListByAct[numeroActEnCours - 1].events[numeroEvent].dureeEvent);
        }
        
    }

    IEnumerator DifficultyManager()
    {
        reinitialiserDifficulte();
        // Acts 1, 2 and 4 reach 1.1 after 30 s and 1.2 after 85 s.
        if(numeroActEnCours == 1 || numeroActEnCours==2 || numeroActEnCours == 4)
        {
            yield return new WaitForSeconds(30);
            mSpawner.changeSpeed(1.1f);
            yield return new WaitForSeconds(55);
            mSpawner.changeSpeed(1.2f);
        }
        // Act 3 reaches 1.1 at 45 s, 1.2 at 90 s and 1.3 at 150 s.
        if(numeroActEnCours == 3)
        {
            yield return new WaitForSeconds(45);
            mSpawner.changeSpeed(1.1f);
            yield return new WaitForSeconds(45);
            mSpawner.changeSpeed(1.2f);
            yield return new WaitForSeconds(60);
            mSpawner.changeSpeed(1.3f);
        }
        // From act 5 on, speed rises by 0.05 every 45 s, reaching 1.3 at 270 s.
        if(numeroActEnCours >= 5)
        {
            yield return new WaitForSeconds(45);
            mSpawner.changeSpeed(1.05f);
            yield return new WaitForSeconds(45);
            mSpawner.changeSpeed(1.1f);
            yield return new WaitForSeconds(45);
            mSpawner.changeSpeed(1.15f);
            yield return new WaitForSeconds(45);
            mSpawner.changeSpeed(1.2f);
            yield return new WaitForSeconds(45);
            mSpawner.changeSpeed(1.25f);
            yield return new WaitForSeconds(45);
            mSpawner.changeSpeed(1.3f);
        }
        yield return new WaitForSeconds(0);
    }

    private void reinitialiserDifficulte()
    {
        mSpawner.enemySpeedMultiplier = 1.0f;
    }

    public void displayScorePanel(int score)
    {
        StartCoroutine(afficherScorePanel(score));
    }

    IEnumerator afficherScorePanel(int score)
    {
        // The score is reported at once; the panel follows 2 s later.
        Social.ReportScore(score, "YOUR_LEADERBOARD_ID", (bool success) => {
        });
        yield return new WaitForSeconds(2);
        Debug.Log("Affichage Score");
        scorePanel.SetActive(true);
        scoreText.text = "Score :";
        scoreJoueur.text = score.ToString();
        //Test si le score est le meilleur
        if(!PlayerPrefs.HasKey(EncryptorDecryptor.EncryptDecrypt("BestScore")))
        {
            // With no stored best, the first score becomes the best and is announced as new; key
            // and value both go through EncryptDecrypt.
            PlayerPrefs.SetString(EncryptorDecryptor.EncryptDecrypt("BestScore"), EncryptorDecryptor.EncryptDecrypt(score.ToString()));
            scoreText.text = "New HighScore";
        }
        else
        {
            int meilleurScore = recupererBestScore();
            // Only a strictly higher score counts as new; a tie keeps the plain Score label.
            if(score > meilleurScore)
            {
                scoreText.text = "New HighScore";
                PlayerPrefs.SetString(EncryptorDecryptor.EncryptDecrypt("BestScore"), EncryptorDecryptor.EncryptDecrypt(score.ToString()));
            }
        }
    }

    private void deverrouillerReussite()
    {
        if (numeroActEnCours == 3)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_ACT_3", 100.0f, (bool success) => {
            });
        }
        if (numeroActEnCours == 4)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_ACT_4", 100.0f, (bool success) => {
            });
        }
        if (numeroActEnCours == 5)
        {
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_ACT_5", 100.0f, (bool success) => {
            });
        }
    }

    public static int recupererBestScore()
    {
        // The stored string is passed through EncryptDecrypt again before parsing; a missing or
        // unparsable value yields 0.
        string bestScoreEncrypted = PlayerPrefs.GetString(EncryptorDecryptor.EncryptDecrypt("BestScore"));
        string bestScoreString = EncryptorDecryptor.EncryptDecrypt(bestScoreEncrypted);
        int bestScoreInt = 0;
        if (!int.TryParse(bestScoreString, out bestScoreInt))
        {
            return 0;
        }
        Debug.Log("Best Score :" + bestScoreInt);
        return bestScoreInt;
    }
}
