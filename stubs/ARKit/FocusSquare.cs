// Stand-in for the ARKit plug-in's example FocusSquare component: only held in a field.
using UnityEngine;

public class FocusSquare : MonoBehaviour { }
