/*
 * Holds one inbox row's labels and raw strings, filled by SetDataFromXml from a parsed Email and
 * read back by EmailManager when the row is shown.
 */
using UnityEngine;

public class MailData : MonoBehaviour {

	public UILabel fromVal;
	public UILabel subjectVal;
	public UILabel dateVal;
	public string toVal;
	public string ccVal;
	public string attachment;
	public UISprite icon;
	public Email curEmail;
	public bool isRead;

	public void SetDataFromXml(Email email){
		fromVal.text = email.from;
		subjectVal.text = email.subject;
		dateVal.text = email.date;
		toVal = email.to;
		ccVal = email.cc;
		attachment = email.attachment;
		curEmail = email;
	}
}
