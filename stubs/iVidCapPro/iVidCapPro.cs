// Stand-in of the iOS recorder plug-in iVidCapPro (plain component; the Android build never records with it).
using UnityEngine;

public class iVidCapPro : MonoBehaviour
{
    public enum SessionStatusCode
    {
    }
}
