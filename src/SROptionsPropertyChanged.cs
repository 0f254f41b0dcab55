/*
 * Delegate that passes the sender object and the changed property's name.
 */
using UnityEngine;

public delegate void SROptionsPropertyChanged (object sender, string propertyName);
