/*
 * Plain serializable record of one mail's header fields: emailID, subject, from, to, date, cc and
 * attachment.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Email{
	public string emailID;
	public string subject;
	public string from;
	public string to;
	public string date;
	public string cc;
	public string attachment;

	/// <summary>
	/// Every field starts as an empty string rather than null, so any field the parser never sets,
	/// such as cc, reads as empty text.
	/// </summary>
	public Email(){
		this.emailID = string.Empty;
		this.subject = string.Empty;
		this.from = string.Empty;
		this.to = string.Empty;
		this.date = string.Empty;
		this.cc = string.Empty;
		this.attachment = string.Empty;
	}

	public Email(string emailID, string subject, string fromVal, string to, string date, string cc, string attachment){
		this.emailID = emailID;
		this.subject = subject;
		this.from = fromVal;
		this.to = to;
		this.date = date;
		this.cc = cc;
		this.attachment = attachment;
	}
}
