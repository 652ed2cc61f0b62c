using UnityEngine;

/// <summary>
/// Runs straight at the player; within distAffichageButton it shows a random direction button and
/// can be struck, and if it reaches the player it strikes him.
/// </summary>
public class NinjaEnemyScript : MonoBehaviour
{
    public int numSpawnPoint;
    public float distAffichageButton;
    public int buttonToHit;
    public bool vulnerable;
    // Button prefabs, numbered as UIScript: up 0, right 1, down 2, left 3.
    public GameObject[] boutons = new GameObject[4];

    private float vitesseCourse = 1.0f;
    private float multiplierSpeed = 1.0f;
    private Spawner mSpawner;
    private GameObject boutonAffiche;
    private bool termine;

    void Start()
    {
        mSpawner = FindObjectOfType<Spawner>();
    }

    void Update()
    {
        if (termine)
        {
            return;
        }
        Vector3 positionJoueur = mSpawner.mJoueur.transform.position;
        transform.position = Vector3.MoveTowards(transform.position, positionJoueur, vitesseCourse * multiplierSpeed * Time.deltaTime);
        float distance = Vector3.Distance(transform.position, positionJoueur);

        if (boutonAffiche == null && distance <= distAffichageButton)
        {
            buttonToHit = Random.Range(0, 4);
            boutonAffiche = Instantiate(boutons[buttonToHit], transform.position, Quaternion.identity);
            vulnerable = true;
            Spawner.ajouterEnnemiVulnerable(this);
        }

        // Reached the player without being struck.
        if (distance <= 0)
        {
            Spawner.retirerEnnemiVulnerable(this);
            erreurJoueur();
        }
    }

    public void changerVitesseCourse(float vitesse)
    {
        vitesseCourse = vitesse;
    }

    public void adjustMultiplierSpeed(float multiplier)
    {
        multiplierSpeed = multiplier;
    }

    public void encaisser()
    {
        vulnerable = false;
        termine = true;
        Destroy(gameObject);
    }

    // The caller takes it out of the vulnerable list.
    public void erreurJoueur()
    {
        vulnerable = false;
        termine = true;
        mSpawner.degatsJoueur();
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        Spawner.libererSpawnPoint(numSpawnPoint);
        Spawner.retirerEnnemiVulnerable(this);
        if (boutonAffiche != null)
        {
            Destroy(boutonAffiche);
        }
    }
}
