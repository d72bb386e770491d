/*
 * Empty popup base type; it adds nothing to UGUIBehaviour.
 */
using UnityEngine;

public class PopupBaseScript : UGUIBehaviour
{
    public PopupBaseScript() {
    }
}
