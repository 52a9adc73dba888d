/*
 * Maps each ConsoleColor value to a bracketed six-hex-digit colour tag string. Some members name
 * plain colours, others name kinds of message, and several kinds share a tag.
 */
using System;
using UnityEngine;


	[Serializable]
	public static class ConsoleColors {

		/// <summary>
		/// Values are fixed explicitly, 0 through 17, so an integer cast to this enum gets a stable
		/// meaning.
		/// </summary>
		public enum ConsoleColor
		{
			Red = 0,
			Blue = 1,
			Orange =2,
			White = 3,
			Purple = 4,
			Green = 5,
            Yellow = 6,
			LightBlue = 7,
			Error = 8,
			ChatResponse = 9,
			AlnevanChat = 10,
			KatyaChat = 11,
			DoorPassword = 12,
			HackingToolMessage = 13,
			Conversation = 14,
			ChatMessage = 15,
			AssetAcquired = 16,
			IntelAcquired = 17
		}

		/// <summary>
		/// Every one of the 18 members has its own case. DoorPassword, AssetAcquired and
		/// IntelAcquired return the same tag. The default is reached only by an integer cast to
		/// ConsoleColor outside 0–17, such as 18, and it returns the same tag as ChatResponse.
		/// </summary>
		public static string GetConsoleColor(ConsoleColor consoleColor)
		{
			switch (consoleColor) {
			case ConsoleColor.Blue:
				return "[0000FF]";
			case ConsoleColor.Red:
				return "[600000]";
			case ConsoleColor.Orange:
				return "[7f5200]";
			case ConsoleColor.White:
				return "[FFFFFF]";
            case ConsoleColor.Purple:
				return "[BF5FFF]";
			case ConsoleColor.Green:
				return "[006600]";
            case ConsoleColor.Yellow:
				return "[FFFF00]";
			case ConsoleColor.LightBlue:
				return "[68ACE1]";
			case ConsoleColor.KatyaChat:
				return "[3DA9CF]";
			case ConsoleColor.ChatMessage:
				return "[06ADB8]";
			case ConsoleColor.AlnevanChat:
				return "[24D4AE]";
			case ConsoleColor.ChatResponse:
				return "[A4EAFB]";
			case ConsoleColor.DoorPassword:
				return "[CBC741]";
			case ConsoleColor.HackingToolMessage:
				return "[366D65]";
			case ConsoleColor.Error:
				return "[902B1E]";
			case ConsoleColor.Conversation:
				return "[5567BD]";
            case ConsoleColor.AssetAcquired:
                return "[CBC741]";
            case ConsoleColor.IntelAcquired:
                return "[CBC741]";
			default:
				return "[A4EAFB]";
			}
		}
	}
