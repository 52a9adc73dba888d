/*
 * Readable document in the level. Start splits the attached text file into a title and a body.
 * Using the object removes the prompt, fires any linked event object, opens the shared popup with
 * that text, records the read, and can set a new objective marker. After the popup closes, the
 * prompt is offered again.
 */
using UnityEngine;

public class ReadableIObjectManager : InteractableObject
{
	public enum ReadableObjectType
	{
		DotMatrix,
		Letter,
		Notepad,
		Postit,
		Printout,
		Book,
		Folder,
        Newspaper
	}

	public ReadableObjectType readableObjectType;
	
	public TextAsset textFile;

	public string playerMessageText = " has been found";

	bool firstTimeOpen = true;

	private string bodytext = string.Empty;
	private string title = string.Empty;

    /// <summary>
    /// Maps readableObjectType to its prompt message; Printout uses the PaperSingle prompt.
    /// </summary>
    string GetPlayerMessageText()
    {
			switch(readableObjectType)
			{
				case ReadableObjectType.DotMatrix:
					playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.Dotmatrix);
					break;
				case ReadableObjectType.Letter:
					playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.Letter);
					break;
				case ReadableObjectType.Notepad:
					playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.Notepad);
					break;
				case ReadableObjectType.Postit:
					playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.Postit);
					break;
				case ReadableObjectType.Printout:
					playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.PaperSingle);
					break;
				case ReadableObjectType.Book:
					playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.Book);
					break;
				case ReadableObjectType.Folder:
					playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.Folder);
					break;
				case ReadableObjectType.Newspaper:
					playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.Newspaper);
					break;
			}
			
			return playerMessageText;
	}

    public void Start()
    {
        if (textFile == null)
            Debug.LogError("ERROR: textfile in object: "+gameObject.name+" not attached");
        else{
			// The first line becomes the title, and each later line is appended with its newline
			// restored. For example, "Memo\nA\nB" gives the title "Memo" and the body "A\nB\n".
			string[] lines = textFile.text.Split('\n');

            //the first line has to contain the title
            title = lines[0];

            for(int i = 1; i < lines.Length; ++i){
                bodytext += lines[i] + '\n';
            }
        }
    }

    public override void InitAfterLoading()
    {
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isholding = false)
    {
		Debug.Log("TriggerAction");
        Action();
    }

	public override void Action(int aiViewID = -1000)
	{
        RemovePromptMessage();

		var myEventObject = GetEventObject();

	    if (myEventObject != null)
	    {
		    myEventObject.TriggerAction(false);
	    }

		ReadableIObjectPopUp.instance.Activate(title, bodytext, gameObject, this.readableObjectType);

		FootprintManager.instance.ReadIObject(this);

		// Objects with an AssignNewObjectiveMarker also set a new objective when read.
		if(GetComponent<AssignNewObjectiveMarker>() != null)
			GetComponent<AssignNewObjectiveMarker>().SetNewObjectiveInMap();
	}

    public override void AfterDeactivationAction()
    {
		// Action removed the prompt, so it is sent again only if the player is still in range when
		// the popup closes.
		if(isPlayerInRange)
			SendPromptMessage();
		
		if(firstTimeOpen)
		{
			firstTimeOpen = false;
		}
    }

	public override void FirstStart()
	{
	}

	public override void SendPromptMessage()
	{
		PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.ReadObject, false);
	}

	public override void RemovePromptMessage()
	{
		PromptManager.instance.DequeuePrompt(gameObject);
	}
}
