/*
 * Opens the url field through Application.OpenURL whenever Open is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenUrl : MonoBehaviour
{
	public string url;

	public void Open()
	{
		Application.OpenURL (url);
	}
}
