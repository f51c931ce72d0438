/*
 * Holds an immutable pair of a button label and an integer action code for an info box; the action
 * defaults to ACTION_CLOSE.
 */
using System;

public class InfoBoxButton {

    /// <summary>
    /// The constructor accepts any int, not only these codes.
    /// </summary>
    public const int ACTION_CLOSE = 0;
    public const int ACTION_RELOAD_SCENE = 1;
    public const int ACTION_EXIT_GAME = 2;
    public const int ACTION_SHOW_APP_STORE = 3;
    public const int ACTION_RECONNECT_MATCH = 4;
    
    private string buttonText;
    private int buttonAction;

    public InfoBoxButton (string buttonText, int buttonAction = ACTION_CLOSE) {
        this.buttonText = buttonText;
        this.buttonAction = buttonAction;
    }

    public string Text {
        get { return this.buttonText; }
    }

    public int Action {
        get { return this.buttonAction; }
    }
}
