/*
 * Runs the enemy-spawning loop of a level and judges its outcome. Start places the spawn points
 * around the player, fills the shared pool of free spawn-point indices and launches
 * commencerSpawn, which keeps running the routine for currentEvent. Spawning takes an index out of
 * the pool and libererSpawnPoint puts it back, so a full pool means the field is clear. Swipes
 * reach appuiBouton and are matched against the vulnerable enemies to score hits or count timing
 * errors. victoireJoueur and playerLose each refuse to run once the other has.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Spawner : MonoBehaviour
{
	/// <summary>
	/// Selects which spawn routine commencerSpawn runs next; SurvivalManager sets it from its event
	/// tables.
	/// </summary>
	public enum EvenementEnCours
	{
		Aucun=0,
		ActionSpawnTour=1,
		BreakTime=2
	};
	public EvenementEnCours currentEvent;

	/// <summary>
	/// Ennemis needs valeurObjectif kills and Temps needs valeurObjectif seconds to win; Survie has
	/// no win here and only tracks score.
	/// </summary>
	public enum ObjectifType
	{
		Ennemis=0,
		Temps=1,
		Survie=2
	};
	public ObjectifType typeObjectif;
	public int valeurObjectif;

	/// <summary>
	/// Copied from nextScorePerEnemy at the start of each spawn round, so a new event's value only
	/// counts once its spawning begins.
	/// </summary>
	public float actualScorePerEnemy;
	public float nextScorePerEnemy;
	private int scoreJoueur;

	public Transform[] SpawnPoints;

	public Joueur mJoueur;
	public GameObject ninjaEnemy;
	public GameObject breakTimeButton;
	public GameObject losePanel;
	public GameObject WinPanel;
	public SurvivalManager survivalM;
	public GameObject StarsPanel;
	public GameObject StarImage;

	public Text ObjectifText;
	public Image ObjectifIcon;
	public Sprite ennemmisIcon;
	public Sprite tempsIcon;

	//Variables de controles des spawns d'ennemis
	public bool canSpawnEnemies;
	public float minWait = 1.0f;
	public float maxWait = 2.0f;
	public int nbreSpawnSimultane = 1;
	public float distanceAffichageBouton = 5.0f;
	public float vitesseEnnemi = 1.0f;
	public float distanceSpawnPoints = 10.0f;
	public float enemySpeedMultiplier = 1.0f;
	public float nextSpeedMultiplier = 1.0f;
	private int defaultMultiplier = 2;

	private int nbreEnnemisBattus;
	private int tempsEcoule;
	private EvenementEnCours previousEvent;
	/// <summary>
	/// Indices into SpawnPoints with no living enemy; an index missing from the list means that
	/// point is occupied.
	/// </summary>
	private static List<int> spawnPointsDispo;
	/// <summary>
	/// Enemies currently open to a hit, in arrival order; timingError penalises the first entry.
	/// </summary>
	private static List<NinjaEnemyScript> ennemisVulnerables = new List<NinjaEnemyScript>();

	private bool perdu;
	private bool gagner;

	void Awake()
	{
		canSpawnEnemies = true;
	}

	void Start()
	{
        // Registers the ad key and caches ads so the ads offered at game end can appear.
        AdBuddizBinding.SetAndroidPublisherKey("YOUR_ADBUDDIZ_PUBLISHER_KEY");
        AdBuddizBinding.CacheAds();

        scoreJoueur = 0;
		perdu = false;
		gagner = false;
		// Puts every point at distanceSpawnPoints from the player before the first spawn.
		placerSpawnPoints();
		StartCoroutine(CompterTempsEcoule());
		afficherObjectif();

		//Initialisation de la liste des spawnsPointsDisponibles
		spawnPointsDispo = new List<int>();
		nbreEnnemisBattus = 0;
		// Every point starts free; attendreEliminationEnnemis treats a pool of this size as a
		// clear field.
		for (int i = 0; i < SpawnPoints.GetLength(0); i++) {
			spawnPointsDispo.Add(i);
		}

		//Le premier Event se passe en mode Aucun
		previousEvent = currentEvent;
		StartCoroutine(commencerSpawn());
	}

	IEnumerator commencerSpawn()
	{
		// Two-second grace period before the first spawn.
		yield return new WaitForSeconds(2);
		// Each pass runs one complete round of the current event, so a change to currentEvent
		// takes effect only when that round ends.
		while (true)
		{
			if (currentEvent == EvenementEnCours.Aucun)
			{
				yield return StartCoroutine(normalSpawn());

			}
			else if(currentEvent == EvenementEnCours.ActionSpawnTour)
			{
				yield return StartCoroutine(effectuerSpawnTour());
			}
			else if(currentEvent == EvenementEnCours.BreakTime)
			{
				yield return StartCoroutine(effectuerBreakTime());
			}
			else
			{
				yield return new WaitForSeconds(1);
			}
		}

	}

	private void majScorePerEnemy()
	{
		actualScorePerEnemy = nextScorePerEnemy;
	}

	private void majScore()
	{
		// A shorter button display distance earns more: each one-unit band below 5 adds 0.5, from
		// 1.5 at [4,5) to 3.0 at [1,2); 5 or more, or below 1, stays at 1.
		float multiDistance = 1.0f;
		if(distanceAffichageBouton < 5.0f && distanceAffichageBouton >= 4.0f)
		{
			multiDistance = 1.5f;
		}
		else if(distanceAffichageBouton < 4.0f && distanceAffichageBouton >= 3.0f)
		{
			multiDistance = 2.0f;
		}
		else if(distanceAffichageBouton < 3.0f && distanceAffichageBouton >= 2.0f)
		{
			multiDistance = 2.5f;
		}
		else if(distanceAffichageBouton < 2.0f && distanceAffichageBouton >= 1.0f)
		{
			multiDistance = 3.0f;
		}
		// Example: actualScorePerEnemy 1, enemySpeedMultiplier 1.2, distance 3.5 (multiDistance
		// 2.0) and defaultMultiplier 2 give 4.8, rounded up to 5.
		int scoreToAdd = (int)Mathf.Ceil(actualScorePerEnemy * enemySpeedMultiplier * multiDistance * defaultMultiplier);
		scoreJoueur += scoreToAdd;
		updateAffScore();
	}

	IEnumerator normalSpawn()
	{
		// Coming from another event, waits for the field to clear first.
		if(previousEvent != EvenementEnCours.Aucun)
		{
			yield return StartCoroutine(attendreEliminationEnnemis());
		}

		majScorePerEnemy();
		// All or nothing: with 4 points, 3 occupied and nbreSpawnSimultane 2, nothing spawns this
		// round and only the wait follows.
		if (spawnPointsDispo.Count >= nbreSpawnSimultane)
		{
			for (int i = 0; i < nbreSpawnSimultane; i++)
			{
				// A successful spawn removes the chosen index, so the next pick draws from the
				// smaller pool.
				int indexSpawnPointListe = Random.Range(0, spawnPointsDispo.Count);
				int numSpawnPoint = spawnPointsDispo[indexSpawnPointListe];
				instantiateEnemy(numSpawnPoint);
			}
		}

		// A random pause between minWait and maxWait paces normal spawning.
		yield return new WaitForSeconds(Random.Range(minWait, maxWait));
		previousEvent = EvenementEnCours.Aucun;
	}

	IEnumerator effectuerSpawnTour()
	{
		yield return StartCoroutine(attendreEliminationEnnemis());
		majScorePerEnemy();

		// Cycles through every spawn point in order, one per minWait, until currentEvent changes.
		while (currentEvent == EvenementEnCours.ActionSpawnTour){
			for (int i = 0; i < SpawnPoints.GetLength(0); i++)
			{
				bool spawnSuccess = instantiateEnemy(i);
				yield return new WaitForSeconds(minWait);
				if (!spawnSuccess)
				{
					// An occupied point fails, and the decrement makes the next pass retry the
					// same point after the wait.
					i--;
				}
				if (currentEvent != EvenementEnCours.ActionSpawnTour)
				{
					break;
				}
			}
		}

		previousEvent = EvenementEnCours.ActionSpawnTour;

	}

	IEnumerator effectuerBreakTime()
	{
		//Le break Time ne nécessite pas l'élimination préalable des ennemis de l'event precedent, mais on n'est pas a un threadsleep près...
		if(previousEvent != EvenementEnCours.BreakTime)
		{
			yield return StartCoroutine(attendreEliminationEnnemis());
		}

		majScorePerEnemy();

		// Unlike normalSpawn there is no count check beforehand: it spawns on as many free points as
		// there are, up to nbreSpawnSimultane.
		for (int i = 0; i < nbreSpawnSimultane && spawnPointsDispo.Count > 0; i++)
		{
			int indexSpawnPointListe = Random.Range(0, spawnPointsDispo.Count);
			int numSpawnPoint = spawnPointsDispo[indexSpawnPointListe];
			instantiateEnemy(numSpawnPoint);
		}

		//Affiche le bouton break
		breakTimeButton.SetActive(true);

		//On attend que tous les ennemis soient battus
		yield return StartCoroutine(attendreEliminationEnnemis());

		breakTimeButton.SetActive(false);
		previousEvent = EvenementEnCours.BreakTime;
	}

	/// <summary>
	/// Polls once per second until every spawn point is back in the pool; SurvivalManager also uses
	/// it between acts.
	/// </summary>
	public IEnumerator attendreEliminationEnnemis()
	{
		while (spawnPointsDispo.Count < SpawnPoints.GetLength(0))
		{
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// Survie shows the eight-digit score instead of a target.
	/// </summary>
	private void afficherObjectif()
	{
		if (typeObjectif == ObjectifType.Ennemis)
		{
			ObjectifText.text = valeurObjectif.ToString();
			ObjectifIcon.sprite = ennemmisIcon;
		}
		else if (typeObjectif == ObjectifType.Temps)
		{
			ObjectifText.text = convertirTemps(valeurObjectif);
			ObjectifIcon.sprite = tempsIcon;
		}
		else if (typeObjectif == ObjectifType.Survie)
		{
			updateAffScore();
		}
	}

	IEnumerator CompterTempsEcoule()
	{
		bool compteTerminer = false;
		// For objectives other than Temps this loop only keeps counting seconds.
		while (!compteTerminer)
		{
			yield return new WaitForSeconds(1);
			tempsEcoule += 1;
			if (typeObjectif == ObjectifType.Temps)
			{
				// With valeurObjectif 90, after 30 s the HUD reads 00:01:00; the text is written
				// only while time remains, and victory comes at zero.
				string tempsFormatter = convertirTemps(valeurObjectif - tempsEcoule);
				if (valeurObjectif >= tempsEcoule)
				{
					ObjectifText.text = tempsFormatter;
				}
				if (tempsEcoule >= valeurObjectif)
				{
					victoireJoueur();
					compteTerminer = true;
				}
			}
		}
	}

	private void victoireJoueur()
	{
		// A loss already recorded blocks the win.
		if (!perdu) {
			gagner = true;
			finJeu();
			StartCoroutine(activerWinPanel());
			mJoueur.playerWin();
		}
	}

	private string convertirTemps(int secondes)
	{
		// Example: 3725 seconds gives 1 h, 125 % ... 3725 % 3600 = 125, so 2 min and 5 s, shown as
		// 01:02:05.
		int h = secondes / 3600;
		int m = (secondes % 3600) / 60;
		int s = (secondes % 3600) % 60;
		return string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);
	}

	private void updateAffScore()
	{
		if (typeObjectif == ObjectifType.Survie)
		{
			// Only survival levels show the score; D8 pads 42 to 00000042.
			ObjectifText.text = string.Format("{0:D8}",scoreJoueur);
		}
	}

	//Prends en parametre le numero d'un Spawn point
	//Place le spawn point devant le joueur
	// verifie que l'index est bien disponible
	// Instancie un ennemi a l'index
	// met a jour la liste des spawns disponibles (on supprime l'index du SP ou on a spawner un ennemi)
	private bool instantiateEnemy(int numSpawnPoint)
	{
		// Returns false without spawning once the game is won or lost, while spawning is disabled,
		// or when the point is occupied; only a successful spawn takes the index out of the pool.
		if(!perdu && !gagner && canSpawnEnemies)
		{
			if (!spawnPointsDispo.Contains(numSpawnPoint))
			{
				return false;
			}
			else
			{
				// Re-aims the point at the current distance before using it.
				placerSpawnPoint(numSpawnPoint);
				GameObject enemy = Instantiate(ninjaEnemy, SpawnPoints[numSpawnPoint].position, Quaternion.identity);
				NinjaEnemyScript enemyScript = enemy.GetComponent<NinjaEnemyScript>();
				// The enemy is given its spawn index and the settings current at this moment.
				enemyScript.numSpawnPoint = numSpawnPoint;
				enemyScript.distAffichageButton = distanceAffichageBouton;
				enemyScript.changerVitesseCourse(vitesseEnnemi);
				enemyScript.adjustMultiplierSpeed(enemySpeedMultiplier);
				spawnPointsDispo.Remove(numSpawnPoint);
				return true;
			}
		}
		return false;
	}

	public static void libererSpawnPoint(int index_SP_a_Liberer)
	{
		// Remove followed by Add keeps at most one copy of the index; finding it already present
		// is logged.
		if (spawnPointsDispo.Remove(index_SP_a_Liberer))
		{
			Debug.Log("Un doublon est présent alors qu'il ne devrait pas !!!");
		}
		spawnPointsDispo.Add(index_SP_a_Liberer);
	}

	public static void ajouterEnnemiVulnerable(NinjaEnemyScript ennemiVul)
	{
		// Same single-copy rule: a repeated enemy is logged and moved to the end.
		if (ennemisVulnerables.Remove(ennemiVul))
		{
			Debug.Log("Un ennemi vulnérable a tenter de s'ajouter deux fois !!!");
		}
		ennemisVulnerables.Add(ennemiVul);
	}

	public static void retirerEnnemiVulnerable(NinjaEnemyScript ennemiVul)
	{
		ennemisVulnerables.Remove(ennemiVul);
	}

	public void appuiBouton(int numBouton)
	{
		// With no vulnerable enemy a swipe does nothing, not even a timing error.
		if (ennemisVulnerables.Count > 0)
		{
			bool ennemiTouche = false;
			foreach (NinjaEnemyScript ennemi in ennemisVulnerables)
			{
				// numBouton comes from UIScript's swipe directions (0 up, 1 right, 2 down, 3
				// left); at most one matching enemy is hit per press.
				if (ennemi != null && ennemi.buttonToHit == numBouton && ennemi.vulnerable)
				{
					ennemiTouche = true;
					mJoueur.hitEnemy(ennemi.transform.position);
					ennemi.encaisser();

					majScore();

					nbreEnnemisBattus += 1;
					if (typeObjectif == ObjectifType.Ennemis)
					{
						// The HUD shows kills remaining: a target of 20 after 5 kills reads 15.
						ObjectifText.text = (valeurObjectif - nbreEnnemisBattus).ToString();
						if (nbreEnnemisBattus >= valeurObjectif)
						{
							victoireJoueur();
						}
					}
					break;
				}
			}
			if (!ennemiTouche)
			{
				timingError();
			}
		}
	}

	public void timingError()
	{
		// Only reached with a non-empty list, so the first vulnerable enemy takes the penalty and
		// leaves the list.
		ennemisVulnerables[0].erreurJoueur();
		retirerEnnemiVulnerable(ennemisVulnerables[0]);
	}

	public void degatsJoueur()
	{
		mJoueur.recevoirDegats();
	}

	public void playerLose()
	{
		// Ignored once the player has won; survival runs go to SurvivalManager's score panel
		// instead of the lose panel.
		if (!gagner) {
			perdu = true;
			Debug.Log ("You lose !");
			finJeu ();
	
			if (typeObjectif == ObjectifType.Temps || typeObjectif == ObjectifType.Ennemis) {
				StartCoroutine (activerLosePanel ());
			} else if (typeObjectif == ObjectifType.Survie) {
				if (survivalM != null) {
					survivalM.displayScorePanel (scoreJoueur);
				}
				StartCoroutine(afficherPub2Sec());
			}
		}
	}

	IEnumerator afficherPub2Sec(){
		yield return new WaitForSeconds (2f);
		// Random.Range(0,10) returns 0 to 9, so values 7 to 9 show an ad in 3 of 10 cases.
		if (Random.Range (0, 10) >= 7) {
			AdBuddizBinding.ShowAd ();
		}
	}
	void finJeu()
	{
		//Destruction du spawn et des boutons précédents pour faire place a l'affichage de l'erreur du joueur
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		foreach (GameObject enemy in enemies)
		{
			Destroy(enemy);
		}
		//Destruction des hitpoints
		GameObject[] hitpoints = GameObject.FindGameObjectsWithTag("HitPoint");
		foreach (GameObject hitpoint in hitpoints)
		{
			Destroy(hitpoint);
		}
	}

	IEnumerator activerLosePanel()
	{
		yield return new WaitForSeconds(3);
		losePanel.SetActive(true);
		if(Random.Range(0,10)>=7){
			AdBuddizBinding.ShowAd ();
		}
	}

	IEnumerator activerScorePanel()
	{
		yield return new WaitForSeconds (2);
	}

	IEnumerator activerWinPanel()
	{
		// The panel appears 3 s after the win, followed by stars and the unlock.
		yield return new WaitForSeconds(3);
		WinPanel.SetActive(true);
		calculerEtAfficherEtoiles();
		if(Random.Range(0,10)>=7){
			AdBuddizBinding.ShowAd ();
		}
	}

	void calculerEtAfficherEtoiles()
	{
		if(typeObjectif == ObjectifType.Ennemis || typeObjectif == ObjectifType.Temps)
		{
			int nbreEtoiles = 1;
			// Integer division: with nbreVieJoueur 3 the threshold is 1, so 1 life gives 1 star, 2
			// gives 2 and a full 3 gives 3.
			if (mJoueur.vieActuellePersonnage() > (mJoueur.nbreVieJoueur / 3))
			{
				nbreEtoiles = 2;
			}
			if (mJoueur.vieActuellePersonnage() >= (mJoueur.nbreVieJoueur))
			{
				nbreEtoiles = 3;
			}

			string levelActuel = SceneManager.GetActiveScene().name;
			
			// Stars are stored under the scene name and here only raised, never lowered.
			int levelActuelStars = PlayerPrefs.GetInt (levelActuel, 0);
			if (nbreEtoiles > levelActuelStars) {
				PlayerPrefs.SetInt (levelActuel, nbreEtoiles);
			}

			for (int i = 0; i < nbreEtoiles; i++)
			{
				GameObject starImage = Instantiate(StarImage);
				starImage.transform.SetParent(StarsPanel.transform,false);

			}
		}
		// The next level unlocks whatever the star count.
		debloquerNiveauSuivant();
	}

	void debloquerNiveauSuivant()
	{
		string levelActuel = SceneManager.GetActiveScene().name;
		// Takes the first run of digits in the scene name: Level7 gives 7, so Level8 is unlocked.
		// The flag is set to 1 only while it is 0 or missing, so stars already stored there stay.
		string levelActuelNumero =  System.Text.RegularExpressions.Regex.Match(levelActuel, @"\d+").Value;
		int level = int.Parse(levelActuelNumero);
		level++;

		if(PlayerPrefs.GetInt("Level"+level,0) <= 0)
		{
			PlayerPrefs.SetInt("Level" + level, 1);
		}

		// Reaching level 26 reports the all-levels achievement.
		if (level >= 26) {
			Social.ReportProgress("YOUR_ACHIEVEMENT_ID_ALL_LEVELS", 100.0, (bool success) => {
			});
		}
	}

	public void restart()
	{
		// Reloads the current scene, which runs Start again and rebuilds the spawn pool.
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}

	public void returnToMainMenu()
	{
		SceneManager.LoadScene("MainMenu");
	}

	public void placerSpawnPoints()
	{
		foreach (Transform sp in SpawnPoints)
		{
			// Keeps each point's direction from the player and resets its distance: a point at
			// (0,0,20), with the player at the origin and distanceSpawnPoints 10, moves to
			// (0,0,10).
			Vector3 pos = sp.transform.position - this.mJoueur.gameObject.transform.position;
			Vector3 posNormalized = pos.normalized * distanceSpawnPoints;
			sp.position = this.mJoueur.gameObject.transform.position + posNormalized;
		}
	}

	public void placerSpawnPoint(int numeroSpawnPoint)
	{
		Vector3 pos = SpawnPoints[numeroSpawnPoint].transform.position - this.mJoueur.gameObject.transform.position;
		Vector3 posNormalized = pos.normalized * distanceSpawnPoints;
		// Unlike placerSpawnPoints, flattens the point to the player's height.
		posNormalized.y = 0;
		SpawnPoints[numeroSpawnPoint].position = this.mJoueur.gameObject.transform.position + posNormalized;
	}

	public void changeSpeed(float newSpeed)
	{
		// Called by SurvivalManager's difficulty schedule; it reaches enemies spawned later and
		// the score multiplier.
		this.enemySpeedMultiplier = newSpeed;
	}
}
