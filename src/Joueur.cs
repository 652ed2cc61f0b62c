using UnityEngine;

/// <summary>
/// The player: loses a life at each hit and turns to face the enemy he strikes.
/// </summary>
public class Joueur : MonoBehaviour
{
    public int nbreVieJoueur = 10;

    private int vieActuelle;

    void Awake()
    {
        vieActuelle = nbreVieJoueur;
    }

    public int vieActuellePersonnage()
    {
        return vieActuelle;
    }

    public void recevoirDegats()
    {
        if (vieActuelle > 0)
        {
            vieActuelle--;
            // Only the hit that takes the last life ends the game.
            if (vieActuelle == 0)
            {
                FindObjectOfType<Spawner>().playerLose();
            }
        }
    }

    public void hitEnemy(Vector3 position)
    {
        transform.LookAt(position);
    }

    public void playerWin()
    {
        Debug.Log("You win !");
    }
}
