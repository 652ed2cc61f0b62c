using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the host's part: builds the scenes (Scenes), runs frames on engine time and turns the
/// commands typed on standard input into a player's swipes, presses and button calls.
/// </summary>
public static class Program
{
    // UIScript's numbering: up 0, right 1, down 2, left 3.
    public static readonly string[] directions = { "up", "right", "down", "left" };
    public static readonly Vector2[] sens = { Vector2.up, Vector2.right, Vector2.up * -1, Vector2.right * -1 };

    // The scene loads at the end of the first frame and starts in the second, before any input.
    public static void Charger(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Frame();
        Host.Frame();
    }

    public static void Main(string[] args)
    {
        Host.trace = Console.WriteLine;
        Scenes.Enregistrer();
        Charger(args.Length > 0 ? args[0] : "MainMenu");
        string ligne;
        while (!Host.quitRequested && (ligne = Console.ReadLine()) != null)
        {
            string[] mots = ligne.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (mots.Length == 0)
            {
                continue;
            }
            if (mots[0] == "wait" && mots.Length == 2)
            {
                Host.Run(float.Parse(mots[1], CultureInfo.InvariantCulture));
            }
            else if (mots[0] == "press" && mots.Length == 2)
            {
                Press(mots[1]);
            }
            else if (mots[0] == "call" && mots.Length >= 3)
            {
                Call(mots[1], mots[2], mots.Length > 3 ? mots[3] : null);
            }
            else if (Array.IndexOf(directions, mots[0]) >= 0)
            {
                Swipe(Array.IndexOf(directions, mots[0]));
            }
            else
            {
                Console.WriteLine("Unknown command: " + ligne);
            }
        }
    }

    /// <summary>A quick swipe of 100 px in that direction: Began, then Ended a few frames later.</summary>
    public static void Swipe(int direction)
    {
        Swipe(sens[direction] * 100, 0.1f);
    }

    /// <summary>A touch that begins, and ends moved by deplacement after duree seconds.</summary>
    public static void Swipe(Vector2 deplacement, float duree)
    {
        Vector2 debut = new Vector2(500, 500);
        Host.Frame(new Touch { phase = TouchPhase.Began, position = debut });
        Host.Run(duree);
        Host.Frame(new Touch { phase = TouchPhase.Ended, position = debut + deplacement });
    }

    /// <summary>A pointer press and click on the object, as the event system delivers them.</summary>
    public static void Press(string nom)
    {
        GameObject go = Host.Find(nom);
        if (go == null)
        {
            Console.WriteLine("No object " + nom);
            return;
        }
        foreach (Component c in go.GetComponents<Component>())
        {
            (c as EventTrigger)?.OnPointerDown(new PointerEventData());
            (c as IPointerClickHandler)?.OnPointerClick(new PointerEventData());
        }
        Host.Frame();
    }

    /// <summary>What a button's or slider's event does: a public method of a component of the object.</summary>
    public static void Call(string nom, string methode, string argument)
    {
        GameObject go = Host.Find(nom);
        foreach (Component c in go?.GetComponents<Component>() ?? new Component[0])
        {
            MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == methode && x.GetParameters().Length == (argument == null ? 0 : 1));
            if (m != null)
            {
                object[] valeurs = argument == null ? null : new[] { Convert.ChangeType(argument, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                m.Invoke(c, valeurs);
                Host.Frame();
                return;
            }
        }
        Console.WriteLine("No " + methode + " on " + nom);
    }
}
