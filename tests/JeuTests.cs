/*
 * Drives the game's scenes one frame at a time and checks levels, survival mode, menus and saved
 * progress through the assertions below. Each test loads a scene with Program.Charger, waits with
 * Attendre or plays with Jouer, and sends input through Program.Swipe, Press and Call. Saved
 * values go to a fresh PlayerPrefs file per test instance, while Host fields and AdBuddizBinding
 * counters are static and shared across tests. Scenes are registered once, before any test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The stand-in's engine state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes through the stand-in, with the example's input.
/// </summary>
public class JeuTests
{
    /// <summary>
    /// Collects every message Host.trace reports during one test, so a test can check, for example,
    /// that "LoadingImage shown" was or was not logged.
    /// </summary>
    readonly List<string> vu = new List<string>();

    /// <summary>
    /// Runs once for the class, so scene registration happens before the first test loads anything.
    /// </summary>
    static JeuTests()
    {
        Scenes.Enregistrer();
    }

    public JeuTests()
    {
        // xUnit builds a new instance for each test, so each test gets its own empty preferences
        // file and no unlocks or scores carry over between tests.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Host.trace = vu.Add;
    }

    // Loads the scene and runs its first frame (Start).
    static T Trouver<T>(string nom) => Host.Find(nom).GetComponent<T>();
    static string Texte(string nom) => Trouver<Text>(nom).text;
    static bool Actif(string nom) => Host.Find(nom).activeSelf;
    /// <summary>
    /// Current lives of the player; the tests below show a level starting at 10.
    /// </summary>
    static int Vies => Trouver<Joueur>("Joueur").vieActuellePersonnage();
    /// <summary>
    /// Only enemies tagged "Enemy" whose vulnerable flag is set, which are the ones that can be
    /// struck.
    /// </summary>
    static IEnumerable<NinjaEnemyScript> Vulnerables() =>
        GameObject.FindGameObjectsWithTag("Enemy").Select(o => o.GetComponent<NinjaEnemyScript>()).Where(e => e.vulnerable);

    static void Attendre(Func<bool> fin)
    {
        // Caps the wait at 10000 frames so a condition that never holds fails the assert below
        // instead of hanging the run.
        for (int i = 0; i < 10000 && !fin(); i++)
        {
            Host.Frame();
        }
        Assert.True(fin());
    }

    // Strikes each enemy as soon as it shows its button, until the condition holds.
    static void Jouer(Func<bool> fin)
    {
        for (int i = 0; i < 10000 && !fin(); i++)
        {
            NinjaEnemyScript e = Vulnerables().FirstOrDefault();
            // Sends one swipe per loop when a target exists, otherwise advances a single frame so
            // more enemies can appear.
            if (e != null) Program.Swipe(e.buttonToHit); else Host.Frame();
        }
        Assert.True(fin());
    }

    [Fact]
    public void StrikingEnemiesReachesTheGoalWithStarsAndUnlocksTheNextLevel()
    {
        Program.Charger("Level1");
        Assert.Equal("4", Texte("ObjectifText"));
        Attendre(() => Vulnerables().Any());
        NinjaEnemyScript e = Vulnerables().First();
        Program.Swipe(e.buttonToHit);
        // Unity's == reports a destroyed object as null, so this shows the struck enemy was
        // removed.
        Assert.True(e == null);
        Assert.Equal("3", Texte("ObjectifText"));
        // Each enemy that is still open to a strike has exactly one object tagged "HitPoint".
        Assert.Equal(Vulnerables().Count(), GameObject.FindGameObjectsWithTag("HitPoint").Length);
        // Checks that the player now faces the struck enemy, measured as the direction from the
        // origin to the enemy's position.
        Assert.True(Vector3.Distance(Trouver<Joueur>("Joueur").transform.forward, e.transform.position.normalized) < 0.01f);

        Jouer(() => Actif("WinPanel"));
        Assert.Equal("0", Texte("ObjectifText"));
        Assert.Equal(3, Host.Find("StarsPanel").transform.childCount);
        // Three stars with no life lost are saved under "Level1", and a value of 1 unlocks
        // "Level2".
        Assert.Equal(3, PlayerPrefs.GetInt("Level1"));
        Assert.Equal(1, PlayerPrefs.GetInt("Level2"));
        Program.Charger("MainMenu");
        Program.Press("Level2");
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AWrongSwipeAndAnEnemyReachingThePlayerEachCostALifeAndTheLastLoses()
    {
        Program.Charger("Level1");
        Attendre(() => Vulnerables().Any());
        // Picks the lowest direction 0 to 3 that no open enemy wants; for example, if the only
        // open enemy wants 0, it swipes 1.
        Program.Swipe(Enumerable.Range(0, 4).First(d => !Vulnerables().Any(e => e.buttonToHit == d)));
        Assert.Equal(9, Vies);
        // A wrong swipe also closes every open enemy, so none can be struck until new ones appear.
        Assert.Empty(Vulnerables());
        Attendre(() => Vies < 9);
        Assert.Equal(8, Vies);
        Attendre(() => Actif("LosePanel"));
        Assert.Equal(0, Vies);
        Assert.False(Actif("WinPanel"));
    }

    [Fact]
    public void TheTimeGoalCountsDownAndWins()
    {
        Program.Charger("Level2");
        // 3726 seconds is 01:02:06, so the shown 01:02:05 means one second has been counted off.
        Trouver<Spawner>("Spawner").valeurObjectif = 3726;
        Host.Run(1);
        Assert.Equal("01:02:05", Texte("ObjectifText"));

        // Reloading discards the goal set above and brings back the scene's own 17 seconds.
        Program.Charger("Level2");
        Assert.Equal("00:00:17", Texte("ObjectifText"));
        Jouer(() => Actif("WinPanel"));
        Assert.Equal("00:00:00", Texte("ObjectifText"));
        Assert.Equal(1, PlayerPrefs.GetInt("Level3"));
    }

    [Fact]
    public void OnlyUnlockedLevelsLoadFromTheMenu()
    {
        Program.Charger("MainMenu");
        // With empty preferences, levels 1 to 3 read as unlocked and levels 4 and 5 as locked.
        Assert.Equal(new[] { 1, 1, 1, 0, 0 }, Enumerable.Range(1, 5).Select(n => PlayerPrefs.GetInt("Level" + n)));
        Program.Press("Level4");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("LoadingImage shown", vu);
        Program.Press("Level3");
        Assert.Contains("LoadingImage shown", vu);
        Assert.Equal("Level3", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RestartReloadsTheLevelAndReturnGoesToTheMenu()
    {
        Program.Charger("Level5");
        Spawner avant = Trouver<Spawner>("Spawner");
        Program.Call("Spawner", "restart", null);
        Assert.Equal("Level5", SceneManager.GetActiveScene().name);
        // The reload destroyed the old Spawner, which Unity's == then reports as null.
        Assert.True(avant == null);
        Program.Call("Spawner", "returnToMainMenu", null);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SurvivalScoresStrikesAndKeepsTheBestScoreEncoded()
    {
        Program.Charger("Survival");
        Assert.Equal("Act 1", Texte("ActText"));
        Assert.True(Actif("ActPanel"));
        Assert.Equal("00000000", Texte("ObjectifText"));
        Attendre(() => Actif("ScorePanel"));
        // With no best score saved, even a score of 0 counts as a new high score.
        Assert.Equal("New HighScore", Texte("ScoreText"));

        Program.Charger("Survival");
        Attendre(() => Vulnerables().Any());
        Program.Swipe(Vulnerables().First().buttonToHit);
        // Ceil(1 point x speed 1.0 x distance 4 (1.5) x 2).
        Assert.Equal("00000003", Texte("ObjectifText"));
        Attendre(() => Actif("ScorePanel"));
        Assert.Equal(("New HighScore", "3"), (Texte("ScoreText"), Texte("ScoreJoueur")));
        // The score is stored under an encoded key, and the stored text is not the plain "3".
        Assert.NotEqual("3", PlayerPrefs.GetString(EncryptorDecryptor.EncryptDecrypt("BestScore")));
        Assert.False(PlayerPrefs.HasKey("BestScore"));
        Assert.Equal(3, SurvivalManager.recupererBestScore());

        Program.Charger("Survival");
        Attendre(() => Actif("ScorePanel"));
        // A score of 0 does not beat the saved 3, so the plain label is shown and the best score
        // is unchanged.
        Assert.Equal("Score :", Texte("ScoreText"));
        Assert.Equal(3, SurvivalManager.recupererBestScore());
    }

    [Fact]
    public void MenuHelpersSetColoursToggleShowAdsAndQuit()
    {
        // Cleared first so the assert below shows that showAd is what caches an ad.
        AdBuddizBinding.adsCached = false;
        Program.Charger("MainMenu");
        Program.Call("Cube", "SetRed", "0.5");
        Program.Call("Light", "SetBlue", "0.25");
        Color cube = Trouver<Renderer>("Cube").material.color;
        Color lumiere = Trouver<Light>("Light").color;
        // Each setter changes one channel from the parsed string and leaves the other two at 1.
        Assert.Equal((0.5f, 1f, 1f), (cube.r, cube.g, cube.b));
        Assert.Equal((1f, 1f, 0.25f), (lumiere.r, lumiere.g, lumiere.b));
        Program.Press("Cube");
        Program.Press("Light");
        Assert.NotEqual(cube, Trouver<Renderer>("Cube").material.color);
        Assert.NotEqual(lumiere, Trouver<Light>("Light").color);

        Program.Call("Panel", "ToggleActive", null);
        Assert.False(Actif("Panel"));
        Program.Call("Panel", "ToggleActive", null);
        Assert.True(Actif("Panel"));

        int pubs = AdBuddizBinding.adsShown;
        Program.Call("AdScript", "showAd", null);
        Assert.True(AdBuddizBinding.adsCached);
        Assert.Equal(pubs + 1, AdBuddizBinding.adsShown);

        Program.Call("ApplicationManager", "Quit", null);
        Assert.True(Host.quitRequested);
        // Reset because the flag is static and would otherwise carry into later tests.
        Host.quitRequested = false;
    }

    [Fact]
    public void ACloserButtonMultipliesTheScoreByItsBand()
    {
        Program.Charger("Survival");
        Spawner spawner = Trouver<Spawner>("Spawner");
        int score = 0;
        // Each pair is a distance and the points it earns; the running totals 2, 5, 9, 14, 20 and
        // 22 are shown padded to eight digits, for example "00000022".
        foreach ((float distance, int points) in new[] { (5f, 2), (4f, 3), (3f, 4), (2f, 5), (1f, 6), (0.5f, 2) })
        {
            Attendre(() => Vulnerables().Any());
            spawner.distanceAffichageBouton = distance;
            spawner.appuiBouton(Vulnerables().First().buttonToHit);
            score += points;
            Assert.Equal(score.ToString("D8"), Texte("ObjectifText"));
        }
    }

    [Fact]
    public void OnlyAQuickLongSwipeCountsAlongItsDominantAxis()
    {
        Program.Charger("Level1");
        Attendre(() => Vulnerables().Any());
        NinjaEnemyScript e = Vulnerables().First();
        // Maps a button index to its swipe direction.
        Vector2 axe = Program.sens[e.buttonToHit];
        // A long swipe that takes 0.6 s and a quick swipe of only 40 units are both ignored.
        Program.Swipe(axe * 100, 0.6f);
        Program.Swipe(axe * 40, 0.1f);
        Assert.True(e.vulnerable);
        // 80 along the wanted axis and 60 across it give a length of 100, and the wanted axis
        // dominates, so the strike counts.
        Program.Swipe(axe * 80 + Program.sens[(e.buttonToHit + 1) % 4] * 60, 0.1f);
        Assert.True(e == null);
        // Ignored swipes cost no life.
        Assert.Equal(10, Vies);
    }

    [Theory]
    [InlineData(6, 2)]
    [InlineData(7, 1)]
    public void StarsFollowTheLivesLeftAndOnlyABetterCountIsKept(int viesPerdues, int etoiles)
    {
        // A saved best of 2 stars: losing 6 of 10 lives gives 2 stars and losing 7 gives 1, and
        // neither replaces the saved 2.
        PlayerPrefs.SetInt("Level1", 2);
        Program.Charger("Level1");
        for (int i = 0; i < viesPerdues; i++)
        {
            Trouver<Spawner>("Spawner").degatsJoueur();
        }
        Jouer(() => Actif("WinPanel"));
        Assert.Equal(etoiles, Host.Find("StarsPanel").transform.childCount);
        Assert.Equal(2, PlayerPrefs.GetInt("Level1"));
    }

    [Fact]
    public void AnEnemyGoneFreesItsSpawnPoint()
    {
        Program.Charger("Level1");
        Spawner spawner = Trouver<Spawner>("Spawner");
        // A break time asking for more enemies than there are spawn points fills them all.
        spawner.currentEvent = Spawner.EvenementEnCours.BreakTime;
        spawner.nbreSpawnSimultane = 5;
        Attendre(() => Actif("BreakTimeButton"));
        // Four enemies here matches the four spawn points being filled.
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Enemy").Length);
        // Spawning is stopped so the field can empty once the enemies are struck.
        spawner.canSpawnEnemies = false;
        // Each call makes a new enumerator; its first MoveNext is true while enemies remain and
        // false once all are gone.
        Assert.True(spawner.attendreEliminationEnnemis().MoveNext());
        Jouer(() => !GameObject.FindGameObjectsWithTag("Enemy").Any());
        Assert.False(spawner.attendreEliminationEnnemis().MoveNext());
    }
}
