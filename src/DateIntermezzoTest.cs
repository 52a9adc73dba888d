/*
 * When the public test flag is set, runs a three-step screen sequence once: fade to black, type a
 * line of text, then fade back.
 */
using System.Collections;
using ScreenEffects;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class DateIntermezzoTest : MonoBehaviour
{
	public bool test;
	
	private void Update()
	{
		if( test )
		{
			test = false;
			// Stopping by name first means a new trigger restarts the sequence from the beginning.
			// The string form is needed because StopCoroutine(string) stops only coroutines
			// started by name.
			StopCoroutine( "Test" );
			StartCoroutine( "Test" );
		}
	}
	
	private IEnumerator Test()
	{
		ScreenEffects.FadeScreen.Fade( FadeScreen.Direction.ToColor, 1.0f, Color.black );
		yield return new WaitForSeconds( 3.0f );

		TypeOnScreen.TypeText( "Woooooooooooooooooooooooo!", 2.0f );
		yield return new WaitForSeconds( 2.0f );

		ScreenEffects.FadeScreen.Fade( FadeScreen.Direction.FromColor, 1.0f, Color.black );
	}
}
