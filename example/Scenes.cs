/*
 * Registers one builder per scene with Host and builds each scene by hand, creating GameObjects,
 * adding components and wiring their public fields to one another. MainMenu makes the level
 * manager and one button object per level, and each button points back at that manager. Every
 * level and Survival share Level(n), which builds the player, a spawner with four spawn points,
 * enemy and button templates and the UI, then sets a fixed objective or, for n 0, adds an
 * act-by-act SurvivalManager. The builders run only when Host loads their scene.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scenes in build order, built as their scene files would hold them: named objects,
/// tags and wired public fields. MainMenu (0), Level1 to Level25 (1 to 25), Survival (26).
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Levels are numbered 1 to this value, so Survival's build index is one past it, 26.
    /// </summary>
    public const int NOMBRE_LEVELS = 25;

    public static void Enregistrer()
    {
        Host.AddScene("MainMenu", MainMenu);
        for (int n = 1; n <= NOMBRE_LEVELS; n++)
        {
            // A fresh copy each pass, because the lambda would otherwise capture the single loop
            // variable, which is 26 once the loop ends, and every level scene would build
            // Level(26).
            int level = n;
            Host.AddScene("Level" + n, () => Level(level));
        }
        Host.AddScene("Survival", () => Level(0));
    }

    static GameObject Objet(string nom, bool actif)
    {
        GameObject go = new GameObject(nom);
        // The active state is set right after creation, so LoadingImage and the panels start
        // hidden.
        go.SetActive(actif);
        return go;
    }

    static void MainMenu()
    {
        challengesLevelManager manager = new GameObject("LevelManager").AddComponent<challengesLevelManager>();
        manager.loadingImage = Objet("LoadingImage", false);
        manager.listeBoutonsLevel = new GameObject[NOMBRE_LEVELS];
        for (int n = 1; n <= NOMBRE_LEVELS; n++)
        {
            GameObject bouton = new GameObject("Level" + n);
            ChallengeButtonInfo info = bouton.AddComponent<ChallengeButtonInfo>();
            info.lvlManager = manager;
            info.levelToLoad = n;
            bouton.AddComponent<ChallengeButtonClick>();
            // The button for level n sits at index n - 1, so Level1 is element 0.
            manager.listeBoutonsLevel[n - 1] = bouton;
        }
        new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
        new GameObject("AdScript").AddComponent<showAdScript>();
        new GameObject("Panel").AddComponent<ActiveStateToggler>();
        GameObject cube = new GameObject("Cube");
        cube.AddComponent<Renderer>();
        cube.AddComponent<ChangeColor>();
        GameObject lumiere = new GameObject("Light");
        lumiere.AddComponent<Light>();
        lumiere.AddComponent<ChangeColor>();
        new GameObject("UserControl").AddComponent<UserControl>();
    }

    // Level 0 is Survival.
    static void Level(int n)
    {
        Joueur joueur = new GameObject("Joueur").AddComponent<Joueur>();
        Spawner spawner = new GameObject("Spawner").AddComponent<Spawner>();
        spawner.mJoueur = joueur;
        // Four spawn points around the player, in front, right, behind and left.
        spawner.SpawnPoints = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            spawner.SpawnPoints[i] = new GameObject("SpawnPoint" + i).transform;
            // Traced: i 0 gives (0,0,1), i 1 gives (1,0,0), i 2 gives (0,0,-1) and i 3 gives
            // (-1,0,0), each one unit from the player, whose transform stays at the origin.
            spawner.SpawnPoints[i].position = new Vector3(i % 2 == 0 ? 0 : 2 - i, 0, i % 2 == 0 ? 1 - i : 0);
        }

        // Host.Prefab takes the template out of the scene, so it gets no Awake, Start or Update
        // and Find cannot see it; the component added next belongs to the template, and
        // Instantiate copies it with its field values.
        spawner.ninjaEnemy = Host.Prefab(new GameObject("NinjaEnemy") { tag = "Enemy" });
        NinjaEnemyScript ennemi = spawner.ninjaEnemy.AddComponent<NinjaEnemyScript>();
        string[] nomsBoutons = { "Up", "Right", "Down", "Left" };
        for (int i = 0; i < 4; i++)
        {
            // The entries follow nomsBoutons: up, right, down, left, the numbering
            // NinjaEnemyScript picks from.
            ennemi.boutons[i] = Host.Prefab(new GameObject(nomsBoutons[i]) { tag = "HitPoint" });
        }

        spawner.ObjectifText = new GameObject("ObjectifText").AddComponent<Text>();
        spawner.ObjectifIcon = new GameObject("ObjectifIcon").AddComponent<Image>();
        spawner.ennemmisIcon = new Sprite();
        spawner.tempsIcon = new Sprite();
        spawner.losePanel = Objet("LosePanel", false);
        spawner.WinPanel = Objet("WinPanel", false);
        spawner.StarsPanel = new GameObject("StarsPanel");
        spawner.StarImage = Host.Prefab(new GameObject("StarImage"));
        spawner.breakTimeButton = Objet("BreakTimeButton", false);
        new GameObject("UIScript").AddComponent<UIScript>().mSpawner = spawner;

        if (n > 0)
        {
            // Odd levels: defeat a number of enemies; even levels: hold out for a time in seconds.
            bool temps = n % 2 == 0;
            spawner.typeObjectif = temps ? Spawner.ObjectifType.Temps : Spawner.ObjectifType.Ennemis;
            // Example: level 3 gets an enemy objective of 6 at speed 2.3, and level 4 a time
            // objective of 19 at speed 2.4.
            spawner.valeurObjectif = temps ? 15 + n : 3 + n;
            spawner.vitesseEnnemi = 2.0f + 0.1f * n;
            spawner.distanceAffichageBouton = 4.0f;
            return;
        }

        // Only n 0 reaches this point, with no fixed objective value; the acts below take its
        // place.
        spawner.typeObjectif = Spawner.ObjectifType.Survie;
        SurvivalManager survie = new GameObject("SurvivalManager").AddComponent<SurvivalManager>();
        spawner.survivalM = survie;
        survie.mSpawner = spawner;
        survie.scorePanel = Objet("ScorePanel", false);
        survie.scoreText = new GameObject("ScoreText").AddComponent<Text>();
        survie.scoreJoueur = new GameObject("ScoreJoueur").AddComponent<Text>();
        survie.actPanel = Objet("ActPanel", false);
        survie.actText = new GameObject("ActText").AddComponent<Text>();
        for (int act = 0; act < SurvivalManager.NOMBRE_ACT; act++)
        {
            // Each act gets the same three events in this order, which differ only in the speed
            // and distance Evenement derives from the act.
            survie.EventsListByAct[act] = new SurvivalManager.EventsConfig
            {
                events = new[] { Evenement(Spawner.EvenementEnCours.Aucun, act), Evenement(Spawner.EvenementEnCours.ActionSpawnTour, act), Evenement(Spawner.EvenementEnCours.BreakTime, act) }
            };
        }
    }

    // Later acts run faster and show the button closer, for a larger score multiplier.
    static SurvivalManager.EventsConfig.EventsLogic Evenement(Spawner.EvenementEnCours type, int act)
    {
        // Example: act 0 gives speed 2.0 and distance 4.0, and act 2 gives 2.4 and 3.4.
        return new SurvivalManager.EventsConfig.EventsLogic { e_currentEvent = type, e_vitesseEnnemi = 2.0f + 0.2f * act, e_distanceAffichageBouton = 4.0f - 0.3f * act };
    }
}
