/*
 * Closes the running application when Quit is called, e.g. from UI.
 */
using UnityEngine;

public class ApplicationManager : MonoBehaviour {

		public void Quit ()
		{
			Application.Quit ();
		}
	
	
}
