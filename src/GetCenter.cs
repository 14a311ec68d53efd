using UnityEngine;

// Place at middle of another object:
public class GetCenter : MonoBehaviour
{
    public GameObject referenceCenter;

    /// <summary>
    /// Runs once; later movement of the reference isn't followed.
    /// </summary>
    void Start()
	{
		// Uses world-space renderer bounds center, not pivot; target needs a Renderer.
		transform.position = referenceCenter.GetComponent<Renderer> ().bounds.center;
    }
}
