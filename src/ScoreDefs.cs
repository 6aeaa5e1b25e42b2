/*
 * Unity component that only holds a public integer score.
 */
using UnityEngine;

public class ScoreDefs : MonoBehaviour
{
	public int score;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
