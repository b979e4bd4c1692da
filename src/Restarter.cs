using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Restarter object class
/// This script is used for restrating the scene when something specifc happen.
/// </summary>
public class Restarter : MonoBehaviour
{


	void Update()
	{
        
	}

	/// <summary>
	/// Only colliders tagged "Player" trigger a restart.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag == "Player")
			Restart();
	}
	public void Restart(){
        // Reloads by name, so the active scene must be in the build settings and every object in
        // it starts fresh.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
