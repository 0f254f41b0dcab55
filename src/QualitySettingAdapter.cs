/*
 * Lowers the Unity quality level until the measured frame rate reaches targetFPS, then stores the
 * level in PlayerPrefs. If Start finds a stored level, it applies that level and disables the
 * component. Otherwise a "HANDLE_QUALITY_TEST" message starts the test. Update counts frames while
 * the component is enabled, and GetFPS divides that count by the real time since the last reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QualitySettingAdapter : MonoBehaviour
{
	private int numFrames;
	private float lastTimeCheck;

	[SerializeField] private float targetFPS = 30;	
	[SerializeField] private float initialDelay = 3;
	[SerializeField] private float testDuration = 3;

	protected void OnEnable()
	{
		Messenger.AddListener( "HANDLE_QUALITY_TEST", StartQualityTest ); 
	}

	protected void OnDisable()
	{
		Messenger.RemoveListener( "HANDLE_QUALITY_TEST", StartQualityTest ); 
	}

	protected void Start()
	{
		int qualitySetting = PlayerPrefs.GetInt("quality_setting", -1);

		if(qualitySetting >= 0)
		{
			QualitySettings.SetQualityLevel(qualitySetting);
			enabled = false;
		}
	}

	private void StartQualityTest()
	{
		StartCoroutine(TestAndUpdateSettings());
	}

	protected void Update()
	{	
		numFrames++;
	}

	private void ResetFPSCheck()
	{		
		numFrames = 0;
		lastTimeCheck = Time.realtimeSinceStartup;
	}

	private float GetFPS()
	{
		float dt = Time.realtimeSinceStartup - lastTimeCheck; 
		float avgFPS = numFrames/dt;

		return avgFPS;
	}

	private IEnumerator TestAndUpdateSettings()
	{
		yield return new WaitForSeconds(initialDelay);

		ResetFPSCheck();

		yield return new WaitForSeconds(testDuration);

		// Each step drops one level and measures a fresh window. The loop stops at level 0 or once
		// FPS reaches targetFPS.
		while(QualitySettings.GetQualityLevel() > 0 && GetFPS() < targetFPS)
		{
			QualitySettings.DecreaseLevel();
			ResetFPSCheck();
			yield return new WaitForSeconds(testDuration);
		}

		PlayerPrefs.SetInt("quality_setting", QualitySettings.GetQualityLevel());
		enabled = false;
	}
}
