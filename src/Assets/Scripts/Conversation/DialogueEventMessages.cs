using System;
using System.Collections.Generic;

// The dialogue commands the dialogue panels answer, by the name the dialogue script sends.
public class DialogueEventMessages
{
    private static DialogueEventMessages _instance;
    public static DialogueEventMessages Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DialogueEventMessages();
            }
            return _instance;
        }
    }

    public Dictionary<string, DialogueEventEnum> EventNames = new Dictionary<string, DialogueEventEnum>();

    public DialogueEventMessages()
    {
        foreach (DialogueEventEnum e in Enum.GetValues(typeof(DialogueEventEnum)))
        {
            EventNames[e.ToString()] = e;
        }
    }
}
