/*
 * Waits 0.2 seconds, then loads GameScene, so scenes that load MedScene reach the game after this
 * short pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MedScene : MonoBehaviour
{
	void Start()
	{
		StartCoroutine(NextScene(0.2f));
	}

	private IEnumerator NextScene(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		SceneManager.LoadScene("GameScene");
	}
}
