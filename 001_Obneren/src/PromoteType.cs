/*
 * Kinds of promotion dialog: shown on quitting or as a popup.
 */
using System;

[Serializable]
public enum PromoteType
{
    QuitDialog,
    PopupDialog,
}
