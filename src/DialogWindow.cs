/*
 * Modal dialog with a title and message. Show instantiates the DialogWindow prefab through
 * ModalWindow and fills both Text labels. It returns null, and fills nothing, when the prefab
 * lacks this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogWindow : ModalWindow {

#pragma warning disable 0649
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text message;
#pragma warning restore 0649

    public string Message {
        get { return message.text; }
        set { message.text = value; }
    }

    public string Title {
        get { return title.text; }
        set { title.text = value; }
    }

    public static DialogWindow Show(string title, string message) {
        DialogWindow ui = Show<DialogWindow>("DialogWindow");
        if (ui != null) {
            ui.Title = title;
            ui.Message = message;
        }
        return ui;
    }
}
