/*
 * Maps a password length to a crack-strength label and a difficulty level to a character count.
 * Both use the same cut-offs of 7, 8, 12 and 16.
 */
using UnityEngine;

public class PasswordStrength : MonoBehaviour {

	public int characterCount;
	
	public enum CrackDifficulty {_32Bit, _40Bit, _64Bit , _80Bit}

	
	private void CrackDifficultySwitch(CrackDifficulty difficulty) {
		
		switch (difficulty) {
			
		case CrackDifficulty._32Bit:	
			characterCount = 7;		
			break;
			
		case CrackDifficulty._40Bit:
			characterCount = 8;
			break;
			
		case CrackDifficulty._64Bit:
			characterCount = 12;
			break;
			
		case CrackDifficulty._80Bit:
			characterCount = 16;
			break;
		}
	}
	
	
	public static string GetPasswordStrength(string password) {
		
		// Each upper bound is checked in order: 10 characters fail the 8 bound and pass the 12
		// bound, giving 64bit. 17 or more characters get the last label.
		if (password.Length <= 7) {
			return "32bit";
		} else if (password.Length <= 8) {
			return "40bit";
		} else if (password.Length <= 12) {
			return "64bit";
		} else if (password.Length <= 16) {
			return "80bit";
		}
		
		else {
			return "more that 80bit";
		}
	}
	
}//class
