/*
 * Captures the current screen and the names of open popups at construction, and defines equality
 * and hashing through their text form, so AutoRunManager can use snapshots as dictionary keys. Two
 * snapshots match when the screen and the popup names, in order, are the same.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaDex;
using UnityEngine;

public class ScreenState {
    private TScreen Screen;
    private List<string> OpenPopups;

    public bool AnyPopupsOpen {
        get { return !OpenPopups.IsNullOrEmpty(); }
    }

    public ScreenState() {
        Screen = Managers.Display.CurrentScreen;
        OpenPopups = new List<string>();
        AbstractManagers.Popup.ForEachPopupInList((popup) => OpenPopups.Add(popup.name));
    }

    public override bool Equals(object obj) {
        ScreenState other = obj as ScreenState;
        if (other == null) {
            return false;
        }

        return ToString().Equals(other.ToString());
    }

    public override int GetHashCode() {
        return ToString().GetHashCode();
    }

    public override string ToString() {
        // Joins names with ", "; popups Shop then Confirm give "Shop, Confirm".
        string openPopups = OpenPopups.IsNullOrEmpty() ? "No Popups Open" : OpenPopups.Aggregate((i, j) => $"{i}, {j}");
        return $"{Screen.ToString()}: {openPopups}";
    }
}
