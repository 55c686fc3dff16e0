/*
 * Sets the time scale to 1.5 and logs deltaTime and the tick counter from an interval shortened by
 * that scale.
 */
using System;
using UniRx;
using UnityEngine;


public class TimerTester : MonoBehaviour {
	void Start()
	{
		Time.timeScale = 1.5f;
		// With scale 1.5 the period is 1/1.5 ≈ 0.667 s and ticks stop after 10/1.5 ≈ 6.67 s.
		Observable.Interval(TimeSpan.FromSeconds(1 / Time.timeScale))
			.Take(TimeSpan.FromSeconds(10 / Time.timeScale))
			.Subscribe(c =>
		{
			Debug.logger.Log(Time.deltaTime);
			Debug.logger.Log(c);
		});
	}
}
